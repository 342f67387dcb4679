#region File Description
//-----------------------------------------------------------------------------
// ShadowTypeEnum
//-----------------------------------------------------------------------------
#endregion

namespace Nucleus.Rendering
{
    /// <summary>
    /// Shadow mapping type for a light
    /// </summary>
    public enum ShadowType
    {
        /// <summary>
        /// Not shadowed at all
        /// </summary>
        NotShadowed,

        /// <summary>
        /// Casts shadows
        /// </summary>
        Shadowed
    }
}
