#region File Description
//-----------------------------------------------------------------------------
// IShadowableLight
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
#endregion
namespace Nucleus.Rendering
{
    /// <summary>
    ///     Light with shadows
    /// </summary>
    public interface IShadowableLight : ILight
    {
        #region Fields & Properties
        /// <summary>
        ///     Shadow mapping data
        /// </summary>
        IShadowData ShadowData { get; set; }

        /// <summary>
        ///     Gets and sets the shadow mapping type
        /// </summary>
        ShadowType ShadowType { get; set; }
        #endregion
    }
}
