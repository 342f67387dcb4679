/*
 * Capsule collider built from a Start to End segment and a Radius, with Position standing in for
 * Start. Any setter clears the calculated flag. PreCalculate then refreshes LengthSquared and
 * RadiusSquared, which stay stale until it is called after a change.
 */
using Microsoft.Xna.Framework;

namespace Nucleus.Physics3D.Internal
{
    public class CollisionCapsule : PhysicObject3D
    {
        protected Vector3 start;
        protected Vector3 end;
        protected float radius;
        protected bool calculated;

        /// <summary>
        /// Moving the object through Position shifts only Start; End stays where it was, so the
        /// capsule's length and direction change.
        /// </summary>
        public override Vector3 Position
        {
            get
            {
                return Start;
            }
            set
            {
                Start = value;
            }
        }

        public Vector3 Start
        {
            get { return start; }
            set
            {
                start = value;
                calculated = false;
            }
        }

        public Vector3 End
        {
            get { return end; }
            set
            {
                end = value;
                calculated = false;
            }
        }

        public float Radius
        {
            get { return radius; }
            set
            {
                radius = value;
                calculated = false;
            }
        }

        public float LengthSquared { get; protected set; }
        public float RadiusSquared { get; protected set; }

        /// <summary>
        /// Example: Start (0,0,0), End (3,4,0) and Radius 2 give LengthSquared 25 and RadiusSquared
        /// 4. Repeated calls with no setter in between do no work.
        /// </summary>
        public void PreCalculate()
        {
            if (!calculated)
            {
                LengthSquared = Vector3.DistanceSquared(Start, End);
                RadiusSquared = Radius * Radius;
            }
            calculated = true;
        }
    }
}
