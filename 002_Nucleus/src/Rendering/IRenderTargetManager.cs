#region File Description
//-----------------------------------------------------------------------------
// IRenderTargetManager
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion
namespace Nucleus.Rendering
{
    /// <summary>
    /// Render Target Manager
    /// This Interface define the Render Target Manager
    /// </summary>
    public interface IRenderTargetManager : IIrisManager
    {
        /// <summary>
        /// Gets --- NormalTarget RenderTarget
        /// Sets --- NormalTarget RenderTarget
        /// </summary>
        Point NormalTargetResolution 
        { get; set; }
        
        /// <summary>
        /// Gets --- ScreenTarget RenderTarget
        /// Sets --- ScreenTarget RenderTarget
        /// </summary>
        Point ScreenTargetResolution 
        { get; set; }
        /// <summary>
        /// Largest render target size this manager reports; the Make methods take a width and
        /// height and a cube size, so callers should compare those requests against this value.
        /// </summary>
        Point MaxRenderTargetSize
        {
            // Read-only here, unlike the normal and screen target resolutions, which can be set.
            get;
        }
        /// <summary>
        /// Gets Normal Size RenderTarget
        /// </summary>
        RenderTarget2D GetNormalTarget();
        /// <summary>
        /// Gets Screen Size RenderTarget
        /// </summary>
        RenderTarget2D GetScreenTarget();
        /// <summary>
        /// Gets GBuffer
        /// </summary>
        GBuffer GetGBuffer();

        /// <summary>
        /// Makes a new RenderTarget2D
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        RenderTarget2D MakeRenderTarget2D(int width, int height);

        /// <summary>
        /// Makes a new RenderTarget2D
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="format"></param>
        RenderTarget2D MakeRenderTarget2D(int width, int height, SurfaceFormat format);

        /// <summary>
        /// Makes a new RenderTarget2D
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="format"></param>
        /// <param name="depthFormat"></param>
        RenderTarget2D MakeRenderTarget2D(int width, int height, SurfaceFormat format, DepthFormat depthFormat);

        /// <summary>
        /// Makes a new RenderTargetCube
        /// </summary>
        /// <param name="size"></param>
        RenderTargetCube MakeRenderTargetCube(int size);

        /// <summary>
        /// Makes a new RenderTargetCube
        /// </summary>
        /// <param name="size"></param>
        /// <param name="format"></param>
        RenderTargetCube MakeRenderTargetCube(int size, SurfaceFormat format);
    }
}
