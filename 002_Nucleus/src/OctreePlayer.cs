using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Input;
using Nucleus.Physics3D.Internal;
using System.Collections.Generic;
using Nucleus.Physics3D;
using Microsoft.Xna.Framework.Input;

namespace Nucleus
{
    /// <summary>
    /// a pointer to the player, to easily access it between scripts
    /// </summary>
    public class OctreePlayer
    {
        /// <summary>
        /// collider sphere
        /// </summary>
        public Physics3D.Internal.CollisionSphere ColliderSphere;

        /// <summary>
        /// player model
        /// </summary>
        public Model Model;

        /// <summary>
        /// horizontal and vertical rotation
        /// </summary>
        float RotationX,
              RotationY;

        /// <summary>
        /// speed stuff
        /// </summary>
        public float MoveSpeed,
                     Gravity,
                     RotationSpeed,
                     LookSpeed,
                     JumpTime,
                     CurrentJumpTime;

        /// <summary>
        /// true if the player is touching the ground
        /// </summary>
        public bool OnGround;

        public float Friction;

        /// <summary>
        /// default constructor
        /// </summary>
        /// <param name="sphere">collision sphere</param>
        public OctreePlayer(CollisionSphere sphere)
        {
            // Starting values for a fresh player; RotationX is never changed here, so the forward
            // vector stays level.
            RotationX = RotationY = 0f;
            Friction = 0.3f;
            MoveSpeed = 100.0f;
            Gravity = 7.0f;
            RotationSpeed = 2.0f;
            LookSpeed = 1.5f;
            JumpTime = 0.15f;
            CurrentJumpTime = 0f;
            OnGround = false;
            ColliderSphere = sphere;
            ColliderSphere.Material.StaticFriction = 0.3f;
        }

        /// <summary>
        /// updates the player
        /// </summary>
        /// <param name="sceneOct">oc tree (for collision)</param>
        public void Update(OCTree sceneOct)
        {
            var gTime = Core.Instance.GameTime;
            var input = Core.Instance.InputManager;
            /* Update the player orientation vectors */
            Vector3 Acceleration = Vector3.Zero;
            var isJumping = input.IsKeyPress(Keys.Space);
            var keepJumping = input.IsKeyDown(Keys.Space);
            // Yaw is taken from the camera each frame, so movement follows where the camera is
            // looking.
            RotationY = -Core.Instance.CameraManager.Camera3D.View.GetRotation().Y;
            Matrix vertRotation = Matrix.CreateRotationY(RotationY);
            Vector3 playerRightVector = Vector3.TransformNormal(Vector3.Right, vertRotation);
            Vector3 Forward = Vector3.TransformNormal(Vector3.Forward, vertRotation);
            Matrix horiRotation = Matrix.CreateFromAxisAngle(playerRightVector, RotationX);
            Forward = Vector3.TransformNormal(Forward, horiRotation);
            /* Update player position and orientation based on input
               Use collider orientation to transform the player forward vector */

            if (input.IsKeyDown(Keys.A))
                Acceleration -= (playerRightVector * (Vector3.One - Vector3.Up) * MoveSpeed);
            else if (input.IsKeyDown(Keys.D))
                Acceleration += (playerRightVector * (Vector3.One - Vector3.Up) * MoveSpeed);
            if (input.IsKeyDown(Keys.W))
                Acceleration += (Forward * (Vector3.One - Vector3.Up) * MoveSpeed);
            else if (input.IsKeyDown(Keys.S))
                Acceleration -= (Forward * (Vector3.One - Vector3.Up) * MoveSpeed);

            // A jump may start only on the ground with a new Space press; after that it keeps
            // going while time runs, until JumpTime passes or Space is released.
            if ((OnGround && isJumping && CurrentJumpTime == 0f) || CurrentJumpTime > 0.0f)
            {
                CurrentJumpTime += gTime.ElapsedSeconds();
                if (CurrentJumpTime >= JumpTime || !keepJumping)
                    CurrentJumpTime = 0;
                // During the boost, upward thrust is 2.5 times gravity, so the net push is 1.5
                // times gravity upward after the gravity added below.
                Acceleration += Vector3.Up * Gravity * 2.5f;
            }

            /* Add Gravity */
            Acceleration += Vector3.Down * Gravity;

            Vector3 Velocity = ColliderSphere.LinearVelocity;
            Velocity += Acceleration * gTime.ElapsedSeconds();
            // Clamps falling speed so that no fall goes faster than Gravity units per second.
            if (Velocity.Y < -Gravity)
                Velocity.Y = -Gravity;

            /* Move the player and set to ground if we hit the ground */
            List<OCTreeIntersection> intersects = new List<OCTreeIntersection>();
            BoundingSphere sphere = ColliderSphere.Sphere;
            // The octree moves the sphere and changes the velocity in place against what it hits;
            // both are written back afterward.
            sceneOct.MoveSphere(ref sphere, ref Velocity, Friction, ref intersects);
            ColliderSphere.Sphere = sphere;
            ColliderSphere.LinearVelocity = Velocity;

            OnGround = false;
            for (int i = 0; i < intersects.Count; i++)
            {
                // A contact counts as ground when its normal lies within 60 degrees of straight
                // up, since the dot product exceeds cos 60° = 0.5.
                if (Vector3.Dot(intersects[i].IntersectionNormal, Vector3.Up) > 0.5f)
                {
                    OnGround = true;
                    break;
                }
            }
            ICamera3D camera = Core.Instance.CameraManager.Camera3D;
            /* Update camera position to match player */
            camera.Position = ColliderSphere.Sphere.Center + Vector3.Up * ColliderSphere.Sphere.Radius * 0.85f;
            /* Update camera up vector */
            camera.Up = Vector3.Cross(playerRightVector, Forward);

        }
    }
}
