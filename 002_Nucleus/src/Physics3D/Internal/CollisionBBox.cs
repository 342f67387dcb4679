/*
 * Axis-aligned box collider. Update rebuilds its bounds from Position and Scale, and its sphere
 * test can stop reporting hits after a set count.
 */
using Microsoft.Xna.Framework;

namespace Nucleus.Physics3D.Internal
{
    public class CollisionBBox : PhysicObject3D
    {
        public int EventRepeat { get; set; } //this is how many times it can call the CollisionEvent function. -1 is forever.
        public int ExecCount { get; set; }

        public CollisionBBox()
            : base()
        {
        }

        public override void Update()
        {
            // Scale is the full size, so Scale (2,4,2) at the origin gives a box from (-1,-2,-1)
            // to (1,2,1).
            Vector3 sca = Scale / 2;
            Bounds = new BoundingBox(Position - sca, Position + sca);
        }

        public bool Intersects(BoundingSphere sphere)
        {
            // With EventRepeat 2, hits take ExecCount to 1, then 2, and after that this returns
            // false. EventRepeat of 0 or below never counts hits.
            if (ExecCount == 0 || ExecCount < EventRepeat)
            {
                bool Event = Bounds.Intersects(sphere);
                if (Event && EventRepeat > 0)
                    ExecCount += 1;
                return Event;
            }

            return false;
        }
    }
}
