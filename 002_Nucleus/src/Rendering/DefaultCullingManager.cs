using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Pass-through culler
    /// </summary>
    public class DefaultCullingManager : ICuller
    {
        protected IIrisRenderManager RenderManager;

        public bool DrawBounds
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor for a ICuller, represneting a pass-through class for culling
        /// </summary>
        public DefaultCullingManager( IIrisRenderManager render )
        {
            this.RenderManager = render;
        }

        public bool ShouldDraw( ICamera3D camera, ILight light )
        {
            // While light mapping runs, every light is kept.
            if ( RenderManager.LightMappingManager != null
                 && RenderManager.LightMappingManager.LightMapping )
            {
                return true;
            }

            // Only point lights are culled, by their range sphere against the frustum; other light
            // types always pass.
            if ( light is PointLight )
            {
                PointLight point = (PointLight)light;
                BoundingSphere sphere = new BoundingSphere( point.Position, point.Range );
                return camera.Frustum.Intersects( sphere );
            }
            return true;
        }

        /// <summary>
        /// A method used to determine if a specific piece of geometry should be drawn given the camera,mesh and actor attached to the mesh
        /// </summary>
        /// See <see cref="ICuller"/>
        public bool ShouldDraw( ICamera3D Camera, NucleusModelMesh mesh, IActor actor, out Matrix world )
        {
            // Unlike the light overload, this assumes LightMappingManager is not null.
            if ( RenderManager.LightMappingManager.LightMapping )
            {
                world = mesh.World * actor.World;
                return true;
            }
            // With no camera nothing is culled, but world is still set because it is an out
            // parameter.
            if ( Camera == null )
            {
                world = mesh.World * actor.World;
                return true;
            }
            return ShouldDraw( Camera.Position, Camera.Target, Camera.Frustum, mesh, actor, out world );
        }

        /// <summary>
        /// A method that is called by the content manager on models to determine
        /// whether the model shoul be loaded, on a method without a frustum
        /// </summary>
        public bool ShouldLoad( ICamera3D camera, BoundingSphere sphere )
        {
            // Without a frustum, load range is a sphere of far-plane radius around the camera,
            // ignoring view direction.
            BoundingSphere fakeFrustum = new BoundingSphere( camera.Position, camera.FarPlane );
            if ( RenderManager.LightMappingManager.LightMapping )
            {
                return true;
            }
            if ( fakeFrustum.Intersects( sphere ) )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A method that is called by the content manager on models to determine
        /// whether the model shoul be loaded, using the given frustum
        /// </summary>
        public bool ShouldLoad( BoundingFrustum frustum, BoundingSphere sphere, ref Vector3 CamPosition, ref Vector3 CamTarget )
        {
            // A NaN far plane means the frustum was built from invalid matrices, so nothing is
            // loaded or drawn.
            if ( float.IsNaN( frustum.Far.D ) )
            {
                return false;
            }
            if ( RenderManager.LightMappingManager.LightMapping )
            {
                return true;
            }
            if ( frustum.Intersects( sphere ) )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A method used to determine if a specific piece of geometry should be drawn given the camera,mesh and actor attached to the mesh
        /// </summary>
        public bool ShouldDraw( Vector3 CameraPos, Vector3 CameraTarget, BoundingFrustum Frustum, NucleusModelMesh mesh, IActor actor, out Matrix World )
        {
            // World is assigned before any early return because callers need it even when the mesh
            // is rejected.
            World = mesh.World * actor.World;
            if ( float.IsNaN( Frustum.Far.D ) )
            {
                return false;
            }
            if ( RenderManager.LightMappingManager.LightMapping )
            {
                return true;
            }
            BoundingSphere sphere = mesh.BoundingSphere;
            // Only the actor's world transform is applied to the mesh sphere.
            sphere = sphere.Transform( actor.World );
            if ( DrawBounds )
            {
                Core.Instance.RenderManager3D.ShapeDrawer.Submit( sphere, Color.Red );
            }
            if ( Frustum.Intersects( sphere ) )
            {
                return true;
            }
            else
            {
                // intersect check with raycast
                Vector3 direction = Vector3Util.Direction( CameraPos, CameraTarget );
                Ray ray = new Ray( CameraPos, direction );
                float? hitDistance = ray.Intersects( sphere );
                return hitDistance != null;
            }
        }

        /// <summary>
        /// Pass-through method, ignored
        /// </summary>
        public void ApplyOptions( RenderingOptions options )
        {
        }

        /// <summary>
        /// Resets the culling manager
        /// </summary>
        public void Reset()
        {
        }
    }
}
