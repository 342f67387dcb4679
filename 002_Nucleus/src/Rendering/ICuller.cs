/*
 * Culling contract that decides whether a bounding sphere should be loaded and whether a light or
 * an actor's mesh should be drawn. Each test takes either a camera object or an explicit frustum
 * with camera position and target; the mesh tests also return that mesh's world matrix through an
 * out parameter.
 */
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Culling layer on Nucleus architecture.
    /// </summary>
    public interface ICuller : IIrisManager
    {
        bool DrawBounds { get; set; }
        bool ShouldLoad(ICamera3D camera, BoundingSphere sphere);
        /// <summary>
        /// Overload that takes the frustum and camera vectors directly, passing the vectors by ref
        /// so they are not copied.
        /// </summary>
        bool ShouldLoad(BoundingFrustum frustum, BoundingSphere sphere, ref Vector3 CamPosition, ref Vector3 CamTarget);
        bool ShouldDraw(ICamera3D camera, ILight light);
        bool ShouldDraw(ICamera3D Camera, NucleusModelMesh mesh, IActor actor, out Matrix world);
        bool ShouldDraw(Vector3 CamPosition, Vector3 CamTarget, BoundingFrustum Frustum, NucleusModelMesh mesh, IActor actor, out Matrix world);
    }
}
