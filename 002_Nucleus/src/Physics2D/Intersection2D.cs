/*
 * Holds the contact position and surface normal of one 2D intersection.
 */
using Microsoft.Xna.Framework;

namespace Nucleus.Physics2D
{
    public struct Intersection2D
    {
        public Vector2 Position, Normal;
    }
}
