#region File Description
//-----------------------------------------------------------------------------
// IRayTracingWorker
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion
namespace Nucleus.Rendering.RayTracing
{
    /// <summary>
    ///     Contains information about the scene to be rendered
    /// </summary>
    public struct CPURayTraceScene
    {
        /// <summary>
        ///     Models inside the Rendering Level
        /// </summary>
        public List<NucleusModelData> Models;

        /// <summary>
        ///     Lights inside the Rendering Level
        /// </summary>
        public List<ILight> Lights;
    }

    /// <summary>
    ///     This instance is used to shoot rays for a specified drawing target
    /// </summary>
    public interface IRayTracingWorker
    {
        #region Main Methods
        /// <summary>
        /// Initializes the worker
        /// </summary>
        /// <param name="resolution"></param>
        void Initialize(Point resolution);

        /// <summary>
        /// Called when the render manager begins drawing an image
        /// </summary>
        /// <param name="backColor">Color for all void pixels</param>
        void BeginDraw(Color backColor);

        /// <summary>
        ///     Shoots a ray test inside the current drawing target
        /// </summary>
        /// <param name="ray">Ray to be tested</param>
        /// <param name="t">Minimum distance from the ray origin the the intersected point</param>
        /// <param name="model">Model that intersected the ray</param>
        void RayTest(ref Ray ray, out float? t, out NucleusModelData model);

        /// <summary>
        /// Called when the renderer has determined that the given pixel is not being used
        /// </summary>
        /// <param name="pixel"></param>
        void PixelFree(ref Point pixel);

        /// <summary>
        /// Called when the renderer determines that the given pixel is already being used
        /// </summary>
        /// <param name="pixel"></param>
        /// <param name="color"></param>
        void PixelTaken(ref Point pixel, ref Color color);

        /// <summary>
        /// Called when the render manager ends drawing an image
        /// </summary>
        void EndDraw();
        #endregion
    }
}
