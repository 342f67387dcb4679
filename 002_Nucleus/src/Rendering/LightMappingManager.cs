/*
 * Bakes a light map for one actor by drawing it into a square render target of the requested size:
 * one opaque pass with the ambient light, then one additive pass per light in the object manager's
 * list. LightMapping reads true only while the bake runs, and the caller receives the filled
 * target.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.IO;
namespace Nucleus.Rendering
{
    public class LightMappingManager : ILightMappingManager, IIrisManager
    {
        public bool LightMapping
        {
            get;
            protected set;
        }
        public LightMappingManager(IIrisRenderManager render)
        {
            RenderManager = render;
            GraphicsDevice = Core.Instance.GraphicsDevice;
        }
        public IIrisRenderManager RenderManager;

        public void ComputeLightMaps(int size)
        {

        }
        private GraphicsDevice GraphicsDevice;
        public Texture2D ComputeLightMap(int size, IActor actor, Stream stream)
        {
            var creator = RenderManager.RenderTargetManager;
            var target = creator.MakeRenderTarget2D(size, size, SurfaceFormat.Color);

            var manager = RenderManager.ObjectManager;
            var shadow = RenderManager.ShadowManager;
            GraphicsDevice.SetRenderTarget(target);
            GraphicsDevice.Clear(Color.Transparent);
            LightMapping = true;
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            RenderManager.DrawActor(actor, null, RenderManager.AmbientLight, false);
            // Additive blending sums each light onto the ambient pass: ambient 0.2 plus a light of
            // 0.5 gives 0.7 per channel.
            GraphicsDevice.BlendState = BlendState.Additive;
            for (int i = 0; i < manager.Lights.Count; i++)
            {
                var light = manager.Lights[i];
                RenderManager.DrawActor(actor, null, light);
            }

            // Unbinding before returning matters, since a target that is still bound cannot be
            // sampled as a texture.
            GraphicsDevice.SetRenderTarget(null);

            LightMapping = false;
            return target;
        }


        public void ApplyOptions(RenderingOptions options)
        {

        }
        #region IIrisManager implementation

        public void Reset()
        {

        }

        #endregion
    }
}
