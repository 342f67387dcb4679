#region File Description
//-----------------------------------------------------------------------------
// ILightMapRayTracingWorker
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
#endregion
namespace Nucleus.Rendering.LightMap
{
    /// <summary>
    /// This instance is used to calculate a light map on the CPU for a specified model given at the certain light configuration, you just need to add a worker into this pool
    /// and assing it's origin to be ready so, the manager it self will recognize it and process
    /// it properly, you dont need anything else to start the process, the created worker only need
    /// to stuff a texture (array) with the required information so, the manager will set it up
    /// for the model or whatever it was required
    /// 
    /// The worker with be used to extract a texture that holds the the ray tracing shading information in color, this can work along with the pre-rendered static ray tracing color shading.
    /// </summary>
    public interface ILightMapRayTracingWorker
    {
        #region Fields
        /// <summary>
        ///     Gets the lights calculated for this worker
        /// </summary>
        List<ILight> Lights { get; }
        /// <summary>
        ///     Gets the light map resolution
        /// </summary>
        int LightMapResolution { get; }
        #endregion
        #region Properties
        /// <summary>
        /// Is the light map calculation process done?
        /// </summary>
        bool Ready { get; }
        #endregion
        #region Main Methods
        /// <summary>
        ///     Star Ray Tracing Test to generate a light map
        /// </summary>
        /// <param name="resolution">Desired resolution (WxH)</param>
        /// <param name="world">actor / level world matrix</param>
        /// <param name="nModel">Model to get the information from</param>
        /// <param name="meshIndex">Model mesh index</param>
        string Start(int resolution, Matrix world, NucleusModel nModel, int meshIndex);

        /// <summary>
        ///     Gets the result data from the CPU ray tracer
        /// </summary>
        /// <param name="normalData">Primary RGB light map color data</param>
        /// <param name="positionData">Secondary RGB light map color data (optional), null if not available</param>
        void GetData(out Vector4[] normalData, out Vector4[] positionData);

        /// <summary>
        /// Shoot a single ray into the scene for debug purposes
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        bool ShootRay(Ray ray, out float? t);
        #endregion
    }
}
