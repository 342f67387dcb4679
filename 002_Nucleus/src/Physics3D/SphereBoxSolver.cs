using Microsoft.Xna.Framework;
using Nucleus.Physics3D.Internal;

namespace Nucleus.Physics3D
{
    /// <summary>
    /// Solves a CollisionSphere against a CollisionBox (an oriented box of six faces, used for
    /// walls), in either order.
    /// </summary>
    public class SphereBoxSolver : IPhysicsSolver
    {
        public SphereBoxSolver()
        {

        }

        /// <summary>
        /// A trigger box only reports the sphere to its Collided. Otherwise A, the object being
        /// moved, is pushed out of the face it touches and loses the part of its velocity going
        /// into that face. Expects one CollisionSphere and one CollisionBox; other pairs throw at
        /// the casts.
        /// </summary>
        public void Solve(IPhysicObject3D A, IPhysicObject3D B, ref float dt)
        {
            CollisionSphere sphere;
            CollisionBox box;
            if (A is CollisionSphere)
            {
                sphere = (CollisionSphere)A;
                box = (CollisionBox)B;
            }
            else
            {
                sphere = (CollisionSphere)B;
                box = (CollisionBox)A;
            }

            // The faces are built around the origin, so the sphere is tested relative to the
            // box's position.
            BoundingSphere local = new BoundingSphere(sphere.Position - box.Position, sphere.Radius);
            Intersection inter;
            if (!box.Intersects(local, out inter))
                return;

            if (box.ObjectType == PhysicObjectType.Trigger)
            {
                box.Collided(sphere);
                return;
            }

            // Depth is the distance from the center to the face, so the sphere sinks in by
            // Radius - Depth. Seen from the box, the push goes the other way.
            Vector3 normal = inter.Normal;
            if (A == box)
                normal = -normal;
            A.Position += normal * (sphere.Radius - inter.Depth);

            float into = Vector3.Dot(A.LinearVelocity, normal);
            if (into < 0)
                A.LinearVelocity -= normal * into;
        }
    }
}
