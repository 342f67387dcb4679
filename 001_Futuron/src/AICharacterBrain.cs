/*
 * Decides each frame where an AI-driven character moves and whether it attacks. Update picks the
 * nearest character of the target type or follows a tracked sphere, rebuilds the perception
 * volumes from the current position, and tests reach, visibility and distance. It then turns the
 * character toward its goal and fills a fresh AICharacterState with a run speed and Run or Attack
 * actions. The brain reads and writes state on its AICharacterManager (target, track flags,
 * position). It also only ever increments a static counter, so code reading CharacterState should
 * do so after Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nucleus;
using Microsoft.Xna.Framework;
using Nucleus.Physics3D;

namespace Futuron
{
    public class AICharacterBrain
    {
        /// <summary>
        /// Shared by every brain. Update adds one for each enemy whose goal is visible, within
        /// reach, or closer than 500 units; nothing in this class lowers it.
        /// </summary>
        public static int EnemiesSeeingPlayer = 0;

        private Matrix viewMatrix;
        private Matrix projectionMatrix;
        private float mAspectRatio;
        private Vector3 orientation;
        /// <summary>
        /// Point the view matrix looks at. It stays Vector3.Zero until Update first heads toward a
        /// goal, so the first frustum looks from the character toward the origin.
        /// </summary>
        private Vector3 targetPosition = Vector3.Zero;
        private AICharacterManager manager;
        /// <summary>
        /// Fixed per-brain heading offset in degrees, drawn once from RandomUtil.Next(30). When
        /// RandomizeFinalPos is set it is added to the yaw, so characters sharing a target approach
        /// at slightly different headings.
        /// </summary>
        private float randomDirection;

        public AICharacterState CharacterState { get; protected set; }
        public BoundingFrustum DirectionPerspective { get; protected set; }
        public BoundingSphere GlobalPerspective { get; set; }
        public float FarPlaneDistance { get; set; }
        public AIPerspectiveEnum PerspectiveType { get; set; }

        public bool RandomizeFinalPos
        {
            get;
            set;
        }

        /// <summary>
        /// Starts in Global perspective. The manager and FarPlaneDistance must be assigned before
        /// BuildFrustum, which reads both. Only enemies get RandomizeFinalPos.
        /// </summary>
        public AICharacterBrain(AICharacterManager manager, float farPlaneDistance)
        {
            this.PerspectiveType = AIPerspectiveEnum.Global;

            this.manager = manager;
            this.FarPlaneDistance = farPlaneDistance;
            this.CharacterState = new AICharacterState();

            this.BuildFrustum();
            this.randomDirection = RandomUtil.Next(30);
            if (manager.Character.CharacterType == CharacterTypeEnum.Enemy)
                this.RandomizeFinalPos = true;
        }

        public void Update()
        {
            // Retargeting is skipped when either the character or its target type is Npc.
            // Otherwise the nearest character of the target type other than itself becomes
            // CharacterTarget each frame, and with no candidates the previous target is kept.
            if (manager.Character.CharacterType != CharacterTypeEnum.Npc && manager.Character.CharacterTargetType != CharacterTypeEnum.Npc)
            {
                // A character of its own target type (Juliane: None and None) is no target for itself.
                IEnumerable<Character> targets = CharacterManager.GetCharactersByType(manager.Character.CharacterTargetType).Where(c => c != manager.Character);
                if (targets.Count() > 0)
                    manager.CharacterTarget = targets.OrderBy(d => Vector3.Distance(d.Position, this.manager.Character.Position)).FirstOrDefault();
            }
            //Reset the controller
            this.CharacterState = new AICharacterState();
            // Rebuilt before the checks below so visibility uses the current position, while the
            // view still aims at the targetPosition left by the previous frame.
            BuildFrustum();

            // Returns with an empty state when there is no character target and no active track
            // (tracking off or already reached). It also returns whenever ActorBattle is not
            // concluded; because && binds tighter than ||, that test stands alone.
            if (manager.CharacterTarget == null && (!manager.IsTrackTarget || manager.TrackTargetConclued) || !this.manager.Character.ActorBattle.IsConcluded)
                return;

            bool willImpact = false;
            if (this.manager.IsTrackTarget)
            {
                // BoundingSphere is a struct, so growing this copy's radius by TargetDistance
                // leaves the manager's sphere unchanged. Reaching it also sets
                // TrackTargetConclued.
                BoundingSphere targetImpact = this.manager.TrackTarget;
                targetImpact.Radius += manager.TargetDistance;
                willImpact = manager.TrackTargetConclued = this.manager.Character.Bounds.Intersects(targetImpact);
            }
            else
            {
                BoundingSphere targetImpact = this.manager.CharacterTarget.Bounds;
                targetImpact.Radius += manager.TargetDistance;
                willImpact = this.manager.Character.Bounds.Intersects(targetImpact);
            }

            //Check target visibility
            bool isVisible = false;
            if (this.manager.IsTrackTarget)
                isVisible = IsVisible(this.manager.TrackTarget);
            else
                isVisible = IsVisible(this.manager.CharacterTarget.Bounds);

            float distance = 0;
            if (this.manager.IsTrackTarget)
                distance = Vector3.Distance(this.manager.TrackTarget.Center, this.manager.Character.Position);
            else
                distance = Vector3.Distance(this.manager.CharacterTarget.Bounds.Center, this.manager.Character.Position);

            // Example: an enemy 400 units from its goal is counted even when the goal is outside
            // its perspective.
            if (isVisible || willImpact || distance < 500)
            {
                if (this.manager.Character.CharacterType == CharacterTypeEnum.Enemy)
                    EnemiesSeeingPlayer++;
            }

            // Moves when the goal is visible but not yet in reach, or while a track is unfinished
            // regardless of visibility.
            if (isVisible && !willImpact || (this.manager.IsTrackTarget && !this.manager.TrackTargetConclued))
            {
                if (this.manager.IsTrackTarget)
                {
                    this.orientation = this.manager.TrackTarget.Center - this.manager.Character.Position;
                    this.orientation = MathExtensions.GetRotationFromDirection(this.orientation);
                    this.targetPosition = this.manager.TrackTarget.Center;
                }
                else
                {
                    this.orientation = this.manager.CharacterTarget.Position - this.manager.Character.Position;
                    this.orientation = MathExtensions.GetRotationFromDirection(this.orientation);
                    this.targetPosition = this.manager.CharacterTarget.Position;

                    // When the target is farther than a positive MaxDistance, the character is
                    // placed straight onto the line to it, half of MaxDistance short. With
                    // MaxDistance 1000 it lands 500 units back along its yaw, raised by half its
                    // height, and the physics sphere is moved with it.
                    if (manager.MaxDistance > 0 &&Vector3.Distance(manager.CharacterTarget.Position, this.manager.Character.Position) > manager.MaxDistance)
                    {
                        Vector3 direction = new Vector3((float)Math.Sin(orientation.Y), 0, (float)Math.Cos(orientation.Y));
                        Vector3 pos = this.manager.CharacterTarget.Position - direction * (manager.MaxDistance - manager.MaxDistance / 2f);
                        pos.Y += this.manager.Character.Height / 2;
                        manager.Character.Position = pos;
                        manager.CharacterPhysics.Sphere.Position = pos;
                    }
                }

                // Applied after any reposition, so only the facing and run direction change, not
                // the landing point.
                if (RandomizeFinalPos)
                    this.orientation.Y += MathHelper.ToRadians(this.randomDirection);

                this.manager.Character.Rotation = this.orientation;
                // Forward speed goes in Y; X stays 0.
                this.CharacterState.HorizontalAcceleration = new Vector2(0, this.manager.Character.MoveSpeed);
                this.CharacterState.MovementState.ActionCollection.Add(ActionControlEnum.Run);
            }

            if (this.manager.Character.CharacterType == CharacterTypeEnum.Enemy)
            {
                // Enemies attack only a character target within reach, never a tracked point.
                // Since this is separate from the Run branch, an enemy already in reach gets
                // Attack without Run.
                if (willImpact && !manager.IsTrackTarget)
                    CharacterState.MovementState.ActionCollection.Add(ActionControlEnum.Attack);
            }
        }

        /// <summary>
        /// Whether the bounds are inside the brain's current perspective.
        /// </summary>
        public bool IsVisible(BoundingSphere bounds)
        {
            // Any other perspective value sees nothing.
            switch (this.PerspectiveType)
            {
                case AIPerspectiveEnum.Global:
                    return this.GlobalPerspective.Intersects(bounds);
                case AIPerspectiveEnum.Direction:
                    return this.DirectionPerspective.Intersects(bounds);
                default:
                    return false;
            }
        }

        public void BuildFrustum()
        {
            this.BuildViewMatrix();
            this.BuildProjectionMatrix();
            // The frustum uses a 1.5-radian field of view from 0.1 to FarPlaneDistance; the sphere
            // has the same reach in every direction.
            this.DirectionPerspective = new BoundingFrustum(this.viewMatrix * this.projectionMatrix);
            this.GlobalPerspective = new BoundingSphere(this.manager.Character.Position, this.FarPlaneDistance);
        }
        private void BuildViewMatrix()
        {
            this.viewMatrix = Matrix.CreateLookAt(this.manager.Character.Position, targetPosition, Vector3.Up);
        }
        private void BuildProjectionMatrix()
        {
            // Aspect ratio follows the current viewport, e.g. 800×480 gives about 1.667.
            this.mAspectRatio = (float)Core.Instance.GraphicsDevice.Viewport.Width / (float)Core.Instance.GraphicsDevice.Viewport.Height;
            this.projectionMatrix = Matrix.CreatePerspectiveFieldOfView(1.50f, this.mAspectRatio, .1f, this.FarPlaneDistance);
        }
    }
}
