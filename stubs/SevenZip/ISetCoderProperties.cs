#region File Description
//-----------------------------------------------------------------------------
// ISetCoderProperties
//-----------------------------------------------------------------------------
#endregion
namespace SevenZip
{
    /// <summary>
    /// Set Coder Properties
    /// </summary>
	public interface ISetCoderProperties
	{
		/// <summary>
		/// The two arrays are paired by index: properties[i] is the value for propIDs[i], so both
		/// must have the same length.
		/// </summary>
		void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
	};
}
