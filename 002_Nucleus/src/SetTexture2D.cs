/*
 * Callback delegate that receives a single XNA Texture2D and returns nothing.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    public delegate void SetTexture2D(Texture2D tex);
}
