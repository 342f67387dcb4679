/*
 * Resolves a contact between one CollisionSphere and one CollisionBBox, in either argument order.
 * On overlap, a trigger box fires its Collided event. Any other box zeroes the sphere's linear
 * velocity.
 */
using Microsoft.Xna.Framework;
using Nucleus.Physics3D.Internal;

namespace Nucleus.Physics3D
{
    public class SphereBBoxSolver : IPhysicsSolver
    {
        public SphereBBoxSolver()
        {

        }

        public void Solve(IPhysicObject3D A, IPhysicObject3D B, ref float dt)
        {
            //cast each as a bounding box and sphere
            CollisionSphere sphere;
            CollisionBBox box;
            // Whichever argument is not a CollisionSphere must be a CollisionBBox, or the cast
            // throws InvalidCastException.
            if (A is CollisionSphere)
            {
                sphere = (CollisionSphere)A;
                box = (CollisionBBox)B;
            }
            else
            {
                sphere = (CollisionSphere)B;
                box = (CollisionBBox)A;
            }
            float linvel = sphere.LinearVelocity.Length();
            float mradius = sphere.Radius + linvel;
            BoundingSphere testing = new BoundingSphere(sphere.Position, mradius);

            // Box.Intersects also applies the box's EventRepeat limit. Once that limit is spent,
            // this branch is skipped and neither the event nor the stop happens.
            if (box.Intersects(sphere.Sphere))
            {
                // A trigger box, in either order, only fires its event.
                if (box.ObjectType == PhysicObjectType.Trigger)
                {
                    // The trigger case returns before the velocity is touched, so the sphere
                    // passes through.
                    box.Collided(sphere);
                    return;
                }
                else
                {
                    //stop
                    sphere.LinearVelocity = Vector3.Zero;
                }
            }
        }
    }
}
