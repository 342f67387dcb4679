/*
 * Callback delegate that receives a single XNA Rectangle and returns nothing.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public delegate void SetRectangle(Rectangle r);
}
