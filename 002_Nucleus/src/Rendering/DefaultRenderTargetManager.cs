/*
 * Creates render targets on Core.Instance.GraphicsDevice. The normal and screen targets are made
 * on first request and cached, sized from the viewport unless a resolution override has a non-zero
 * X, and rebuilt if disposed. The G-buffer is built once at viewport size. The MakeRenderTarget
 * methods return a fresh target on every call, with a depth format that ApplyOptions chooses from
 * the quality setting.
 */
using System;
using System.Linq;
using standard = Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    public class DefaultRenderTargetManager : IRenderTargetManager, IIrisManager
    {
        /// <summary>
        /// Depth format for the Make overloads that take no depth argument. The cached targets and
        /// the G-buffer always use Depth24Stencil8 instead.
        /// </summary>
        DepthFormat Format = DepthFormat.Depth24Stencil8;
        protected RenderTarget2D NormalTarget;
        protected RenderTarget2D ScreenTarget;
        protected GBuffer gbuffer;

        /// <summary>
        /// A resolution with X of 0 means use the viewport size. When X is non-zero, both X and Y
        /// are taken as they stand, so Y must be set too.
        /// </summary>
        public Point NormalTargetResolution { get; set; }
        public Point ScreenTargetResolution { get; set; }
        /// <summary>
        /// Only the two-argument constructor sets these, and the getters below size from the
        /// viewport, not from them.
        /// </summary>
        public int ScreenWidth { get; protected set; }
        public int ScreenHeight { get; protected set; }

        public Point MaxRenderTargetSize
        {
            get
            {
                // The device profile is read on every access: Reach gives 2048 square, any other
                // profile gives 4096 square.
                GraphicsDevice g = Core.Instance.GraphicsDevice;
                if (g.GraphicsProfile == GraphicsProfile.Reach)
                {
                    return new Point(2048, 2048);
                }
                return new Point(4096, 4096);
            }
        }

        public DefaultRenderTargetManager()
        {
        }

        public DefaultRenderTargetManager(int Width, int Height)
        {
            ScreenWidth = Width;
            ScreenHeight = Height;
        }

        /// <summary>
        /// All four G-buffer targets share the viewport size at the first call. They are not
        /// rebuilt afterwards, even if the viewport changes. Depth uses SurfaceFormat.Single, one
        /// float per pixel.
        /// </summary>
        public virtual GBuffer GetGBuffer()
        {
            if (gbuffer == null)
            {
                Viewport vport = Core.Instance.GraphicsDevice.Viewport;
                int Width = vport.Width;
                int Height = vport.Height;

                gbuffer = new GBuffer();
                gbuffer.Color = new RenderTarget2D(Core.Instance.GraphicsDevice, Width, Height, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
                gbuffer.Normal = new RenderTarget2D(Core.Instance.GraphicsDevice, Width, Height, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
                gbuffer.Depth = new RenderTarget2D(Core.Instance.GraphicsDevice, Width, Height, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Single, DepthFormat.Depth24Stencil8);
                gbuffer.Lights = new RenderTarget2D(Core.Instance.GraphicsDevice, Width, Height, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            }
            return gbuffer;
        }

        public virtual RenderTarget2D GetNormalTarget()
        {
            //if we haven't created a normal target yet
            //  or we have **and** it has been disposed, then create a new one
            if (NormalTarget == null || NormalTarget.IsDisposed)
            {
                Viewport vport = Core.Instance.GraphicsDevice.Viewport;
                int Width = vport.Width;
                int Height = vport.Height;

                // Example: NormalTargetResolution (1024,512) gives a 1024 by 512 target whatever
                // the viewport is.
                if (NormalTargetResolution.X != 0)
                {
                    Width = NormalTargetResolution.X;
                    Height = NormalTargetResolution.Y;
                }

                //always make color target have alpha in case we want it for later stuff
                NormalTarget = new RenderTarget2D(Core.Instance.GraphicsDevice, Width, Height, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Vector4, DepthFormat.Depth24Stencil8);
            }
            return NormalTarget;
        }

        /// <summary>
        /// Same lazy, disposal-checked pattern as GetNormalTarget, but with Color format and an
        /// override from ScreenTargetResolution.
        /// </summary>
        public virtual RenderTarget2D GetScreenTarget()
        {
            if (ScreenTarget == null || ScreenTarget.IsDisposed)
            {
                Viewport vport = Core.Instance.GraphicsDevice.Viewport;
                int Width = vport.Width;
                int Height = vport.Height;

                if (ScreenTargetResolution.X != 0)
                {
                    Width = ScreenTargetResolution.X;
                    Height = ScreenTargetResolution.Y;
                }

                // PreserveContents keeps the pixels when this target is unset and later set again.
                // The default usage would let them be discarded.
                ScreenTarget = new RenderTarget2D(Core.Instance.GraphicsDevice, Width, Height, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color, DepthFormat.Depth24Stencil8, 0, RenderTargetUsage.PreserveContents);
            }
            return ScreenTarget;
        }

        /// <summary>
        /// Each Make call creates a new target that the caller owns and must dispose. The default
        /// surface format is Vector4.
        /// </summary>
        public virtual RenderTarget2D MakeRenderTarget2D(int width, int height)
        {
            return new RenderTarget2D(Core.Instance.GraphicsDevice, width, height, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Vector4, Format);
        }

        public virtual RenderTarget2D MakeRenderTarget2D(int width, int height, Microsoft.Xna.Framework.Graphics.SurfaceFormat format)
        {
            return new RenderTarget2D(Core.Instance.GraphicsDevice, width, height, false, format, Format);
        }

        /// <summary>
        /// Creates a render target with the given size and parameters.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="format"></param>
        /// <param name="depth"></param>
        /// <returns></returns>
        public virtual RenderTarget2D MakeRenderTarget2D(int width, int height, standard.SurfaceFormat format, DepthFormat depth)
        {
            // The explicit depth argument bypasses the Format chosen by ApplyOptions.
            return new RenderTarget2D(Core.Instance.GraphicsDevice, width, height, false, format, depth);
        }

        /// <summary>
        /// Size is the edge length of each cube face.
        /// </summary>
        public virtual RenderTargetCube MakeRenderTargetCube(int size)
        {
            return new RenderTargetCube(Core.Instance.GraphicsDevice, size, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Vector4, Format);
        }

        public RenderTargetCube MakeRenderTargetCube(int size, Microsoft.Xna.Framework.Graphics.SurfaceFormat format)
        {
            return new RenderTargetCube(Core.Instance.GraphicsDevice, size, false, format, Format);
        }

        /// <summary>
        /// Low maps to Depth16, Medium to Depth24, and any other quality to Depth24Stencil8. Only
        /// targets made afterwards by the Make methods are affected.
        /// </summary>
        public void ApplyOptions(RenderingOptions options)
        {
            switch (options.RenderTargetQuality)
            {
                case RenderingQuality.Low:
                    {
                        Format = DepthFormat.Depth16;
                        break;
                    }
                case RenderingQuality.Medium:
                    {
                        Format = DepthFormat.Depth24;
                        break;
                    }
                default:
                    {
                        Format = DepthFormat.Depth24Stencil8;
                        break;
                    }
            }
        }

        /// <summary>
        /// Does nothing: cached targets and the G-buffer are kept.
        /// </summary>
        public void Reset()
        {
        }
    }
}
