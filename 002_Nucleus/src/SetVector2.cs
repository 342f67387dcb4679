/*
 * Callback delegate that receives a single XNA Vector2 and returns nothing.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public delegate void SetVector2(Vector2 vector);
}
