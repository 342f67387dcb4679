using System;
using Microsoft.Xna.Framework;
using Nucleus.Physics3D.Internal;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Nucleus;
using Nucleus.Physics3D;

namespace Futuron
{
    /// <summary>
    /// Owns the collision sphere of one AI character. Dispose removes it from the physics world.
    /// </summary>
    public class AICharacterPhysics : IDisposable
    {
        private AICharacterManager manager;

        public CollisionSphere Sphere;

        public AICharacterPhysics(AICharacterManager manager)
        {
            this.manager = manager;

            Sphere = new CollisionSphere();
            // The sphere takes the character's size now: the physics runs before the first
            // Update (while the scene loads), and a 1-unit sphere can fall through the ground.
            Sphere.Radius = manager.Character.CollisionRadius;
            Sphere.Position = manager.Character.Position;
            Sphere.ObjectType = PhysicObjectType.Dynamic;

            Core.Instance.PhysicsManager3D.AddObject(Sphere);
        }

        public Vector3 Update()
        {
            IPhysicsManager3D physics = Core.Instance.PhysicsManager3D;
            
            Character character = manager.Character;
            // The radius is refreshed every update, so changes to CollisionRadius take effect.
            Sphere.Radius = manager.Character.CollisionRadius;

            AICharacterState state = manager.CharacterBrain.CharacterState;

            Vector3 HorizontalVelocity = Vector3.Zero;
            float elapsedSeconds = (float)Core.Instance.GameTime.ElapsedSeconds();

            // A running character's sphere is Dynamic, as the physics step moves only Dynamic
            // objects by their velocity; one that ignores collisions is Static and moved below.
            // An idle one becomes Dynamic only when MaxDistance is 0; otherwise it keeps its
            // previous type.
            if (state.MovementState.IsRun)
            {
                // The X/Y acceleration is mapped onto the XZ plane and rotated by the character's
                // orientation.
                HorizontalVelocity = Vector3.Transform(
                    new Vector3(state.HorizontalAcceleration.X, 0.0f, state.HorizontalAcceleration.Y),
                    character.Orientation);

                Sphere.ObjectType = manager.IgnoreCollision ? PhysicObjectType.Static : PhysicObjectType.Dynamic;
            }
            else if (manager.MaxDistance == 0)
            {
                Sphere.ObjectType = PhysicObjectType.Dynamic;
            }

            Vector3 displacement = elapsedSeconds * HorizontalVelocity;
            
            if (!manager.IgnoreCollision)
            {
                // The velocity accumulates across frames rather than being replaced.
                Sphere.LinearVelocity += displacement;
            }
            else
            {
                // When collisions are ignored, horizontal movement bypasses the solver by moving
                // Position directly. Only the vertical part goes through velocity.
                Sphere.LinearVelocity += new Vector3(0, displacement.Y, 0);
                Sphere.Position += new Vector3(displacement.X, 0, displacement.Z);
            }

            // Returns the bottom of the sphere, where the character stands.
            return Sphere.Position - new Vector3(0f, Sphere.Radius, 0f);
        }

        public void Dispose()
        {
            Core.Instance.PhysicsManager3D.RemoveObject(Sphere);
        }
    }
}
