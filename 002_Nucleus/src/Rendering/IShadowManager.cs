#region File Description
//-----------------------------------------------------------------------------
// IShadowManager
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using Microsoft.Xna.Framework.Graphics;
#endregion
namespace Nucleus.Rendering
{
    /// <summary>
    ///     Shadow map generator manager
    /// </summary>
    public interface IShadowManager : IIrisManager
    {
        #region Main Methods
        /// <summary>
        ///     Computes all shadows for all shadowable lights in the scene
        /// </summary>
        /// <param name="camera"></param>
        void ComputeShadows(ICamera3D camera);

        /// <summary>
        ///     Computes a shadow map for a specific light
        /// </summary>
        /// <param name="light"></param>
        /// <param name="camera"></param>
        void ComputeShadows(ILight light, ICamera3D camera);

        /// <summary>
        /// Set parameter data to the given effect
        /// </summary>
        /// <param name="light"></param>
        /// <param name="effect"></param>
        void SetParameters(IActor actor, ILight light, Effect effect);

        /// <summary>
        /// Set parameter data to the given effect
        /// </summary>
        /// <param name="light"></param>
        /// <param name="fx"></param>
        void SetDeferredParameters(ILight light, DeferredEffect fx);
        #endregion
    }
}
