namespace Nucleus.Compression
{
    /// <summary>
    /// The type of the files currently beeing compressed on your application.
    /// _7zip is the common 7zip format for Windows and Windows Phone/Xbox.
    /// </summary>
    public enum CompressionType
    {
        /// <summary>
        /// _7zip is 0, so unset compression means _7zip.
        /// </summary>
        _7zip,
        NZ
    }
}
