#region File Description
//-----------------------------------------------------------------------------
// ISetDecoderProperties
//-----------------------------------------------------------------------------
#endregion
namespace SevenZip
{
    /// <summary>
    /// Set Decoder Properties
    /// </summary>
    public interface ISetDecoderProperties
	{
        /// <summary>
        /// Takes the raw property bytes that describe how the stream was encoded; call this before
        /// decoding.
        /// </summary>
        void SetDecoderProperties(byte[] properties);
	};
}
