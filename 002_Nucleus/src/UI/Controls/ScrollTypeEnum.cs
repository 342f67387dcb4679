#region File Description
//-----------------------------------------------------------------------------
// ScrollTypeEnum
//-----------------------------------------------------------------------------
#endregion
namespace Nucleus.UI.Controls
{
    /// <summary>
    /// Scroll type
    /// </summary>
    public enum ScrollTypeEnum
    {
        /// <summary>
        /// Vertical
        /// </summary>
        Vertical,
        /// <summary>
        /// Horizontal
        /// </summary>
        Horizontal,
        /// <summary>
        /// Captures all kind of mouse scrolling
        /// </summary>
        All,
        /// <summary>
        /// This scroll type doesn't capture any mouse scroll at all
        /// </summary>
        None
    }
}
