/*
 * Orbits a camera around a followed character at the character's height, turned by the right
 * thumbstick. While the left stick moves, the turn goes into the character's own yaw and the
 * camera yaw copies it; while the left stick rests, only the camera yaw changes. The camera comes
 * in closer when the scene's octree reports geometry between the head and the default camera spot.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;
using Nucleus.Physics3D;

namespace Futuron
{
    [NSerialize]
    public class ThirdPersonCamera : CameraBase3D
    {
        /// <summary>
        /// Offset from the character before rotation: Y is the character's height and Z the
        /// distance behind it.
        /// </summary>
        public Vector3 CameraFacing = new Vector3();
        /// <summary>
        /// orbitYaw is the camera's yaw in radians. orbitedAlone records that the camera turned
        /// without the character, so the next movement snaps the character's yaw to the camera's.
        /// </summary>
        float orbitYaw = 0f;
        bool orbitedAlone;

        public ThirdPersonCamera(Character followObject)
        {
            FollowObject = followObject;
        }

        public override void Update()
        {
            if (FollowObject != null)
            {

                // Z keeps the last frame's distance, which the smoothing below moves toward the
                // distance GetCameraDistance allows.
                CameraFacing = new Vector3(0, FollowObject.Height, CameraFacing.Z);
                Viewport viewport = Core.Instance.GraphicsDevice.Viewport;

                Matrix rotationMatrix = Matrix.Identity;
                // With the left stick moving, the character turns 0.1 rad per unit of right-stick
                // X per frame; with it at rest, only the camera turns, at 0.2.
                if (Core.Instance.InputManager.VirtualThumbsticks.LeftThumbstick.X != 0 || Core.Instance.InputManager.VirtualThumbsticks.LeftThumbstick.Y != 0)
                {
                    var eul = FollowObject.Orientation.ToEulerAngle();

                    if (orbitedAlone)
                    {
                        eul.Y = orbitYaw;
                        orbitedAlone = false;
                    }
                    eul.Y -= Core.Instance.InputManager.VirtualThumbsticks.RightThumbstick.X * 0.1f;
                    FollowObject.Rotation = eul;
                    orbitYaw = eul.Y;
                }
                else
                {
                    orbitYaw -= Core.Instance.InputManager.VirtualThumbsticks.RightThumbstick.X * 0.2f;
                    orbitedAlone = true;
                }
                rotationMatrix = Matrix.CreateRotationY(orbitYaw);

                CameraFacing.Z = AnimationUtil.SmoothAnimate(CameraFacing.Z, (GetCameraDistance(FollowObject.DefaultDistanceFromPlayer)), 3f);
                Vector3 cameraPosition = Vector3.Transform(CameraFacing, rotationMatrix);
                Position = cameraPosition + FollowObject.Position;
                Target = FollowObject.Position + Vector3.Up * FollowObject.Height;
                View = Matrix.CreateLookAt(this.Position, this.Target, new Vector3(0, 1, 0));
            }
            // base.Update runs even when there is no follow object.
            base.Update();
        }

        /// <summary>
        /// The default distance, or less when the scene's octree has a wall between the target
        /// and the camera's default position: then the camera stops NearPlane short of the wall.
        /// </summary>
        public float GetCameraDistance(float defaultDistance)
        {
            Vector3 pos; Vector3 tar;
            GetDefaultStatus(out pos, out tar);
            // The ray runs from the head toward the default camera spot. Both points share the
            // height offset, so length equals DefaultDistanceFromPlayer.
            var ray = new Ray(tar, Vector3Util.Direction(tar, pos));
            var intersetions = new List<OCTreeIntersection>();
            float length = Vector3.Distance(tar, pos);
            var octree = SceneBase.Current.SceneModel.OCTree;
            // If the octree is not loaded or reports no hit, the full default distance is kept.
            if (octree.IsLoaded && octree.GetIntersectingPolygons(ref ray, ref length, ref intersetions))
            {
                // The hit depth is scaled from ray length to defaultDistance, then NearPlane is
                // taken off. For example, default 200, length 200 after the query, depth 150 and
                // NearPlane 10 give 200*150/200-10 = 140.
                return defaultDistance * intersetions[0].IntersectionDepth / length - NearPlane;
            }
            return defaultDistance;
        }

        /// <summary>
        /// Gives the camera position Update makes at DefaultDistanceFromPlayer for the current
        /// orbit angle, and the target it looks at.
        /// </summary>
        public void GetDefaultStatus(out Vector3 pos, out Vector3 tar)
        {
            Matrix rotation = Matrix.CreateRotationY(orbitYaw);
            pos = FollowObject.Position + Vector3.Transform(new Vector3(0, FollowObject.Height, FollowObject.DefaultDistanceFromPlayer), rotation);
            tar = FollowObject.Position + Vector3.Up * FollowObject.Height;
        }

        /// <summary>
        /// Update moves the camera only when this is set; GetDefaultStatus reads it directly, so it
        /// must be non-null when that is called.
        /// </summary>
        public Character FollowObject
        {
            get; set;
        }
    }
}
