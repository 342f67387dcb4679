#region File Description
//-----------------------------------------------------------------------------
// ICodeProgress
//-----------------------------------------------------------------------------
#endregion
namespace SevenZip
{
    /// <summary>
    /// Handles the current progress
    /// </summary>
	public interface ICodeProgress
	{
		/// <summary>
		/// Reports progress as byte counts read from input and written to output; both are longs so
		/// large streams do not overflow.
		/// </summary>
		void SetProgress(long inSize, long outSize);
	};
}
