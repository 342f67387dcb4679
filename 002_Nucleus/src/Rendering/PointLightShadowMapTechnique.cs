#region File Description
//-----------------------------------------------------------------------------
// PointLightShadowMapTechnique
//-----------------------------------------------------------------------------
#endregion
namespace Nucleus.Rendering
{
    /// <summary>
    ///     Technique to use when mapping shadows for omnidirectional light sources
    /// </summary>
    public enum PointLightShadowMapTechnique
    {
        /// <summary>
        ///     Cubic shadows
        ///     Pros: more precision than paraboloids
        ///     Cons: more expensive, slower, more difficult to find objects inside the cube (Less optimization than paraboloids)
        /// </summary>
        Cubic,
        /// <summary>
        ///     Dual Paraboloid
        ///     Pros: very cheap, faster, easier to find objects inside the cubes
        ///     Cons: less precision with tiny shadows
        /// </summary>
        DualParaboloid
    }
}
