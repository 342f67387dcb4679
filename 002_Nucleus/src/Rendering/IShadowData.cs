#region File Description
//-----------------------------------------------------------------------------
// IShadowData
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using System;
#endregion
namespace Nucleus.Rendering
{
    /// <summary>
    ///     Generic shadow mapping information
    /// </summary>
    public interface IShadowData : IDisposable
    {
        #region Fields
        /// <summary>
        /// Is this shadow valid?
        /// </summary>
        bool IsValid { get; }
        #endregion
    }
}
