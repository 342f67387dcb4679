#region File Description
//-----------------------------------------------------------------------------
// IWriteCoderProperties
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using System.IO;
#endregion
namespace SevenZip
{
    /// <summary>
    /// Writes the encoder's property bytes so a decoder can later read them back through
    /// SetDecoderProperties.
    /// </summary>
    public interface IWriteCoderProperties
	{
		/// <summary>
		/// Writes to the stream it is given; the caller owns the stream.
		/// </summary>
		void WriteCoderProperties(Stream outStream);
	}
}
