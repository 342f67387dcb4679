/*
 * 3D camera settings: field of view, near and far planes, a nullable aspect ratio, view and
 * projection matrices, position, target and up vectors and a frustum. FarPlaneSquared and the
 * PositionActor control are read-only.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Nucleus
{
    public interface ICamera3D
    {
        float FoV { get; set; }
        float NearPlane { get; set; }
        float FarPlane { get; set; }
        float FarPlaneSquared { get; }
        float? AspectRatio { get; set; }
        Matrix View	{ get; set; }
        Matrix Projection { get; set; }
        Vector3 Position { get; set; }
        Vector3 Target { get; set; }
        Vector3 Up { get; set; }
        BoundingFrustum Frustum { get; set; }
        ActorControl PositionActor { get; }
    }

    
}
