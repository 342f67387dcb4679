namespace Nucleus.Net
{
    public enum NetConnectionType
    {
        /// <summary>
        /// Explicit values 0 to 2; keep them fixed wherever they are stored or sent.
        /// </summary>
        Internet = 0,
        /// <summary>
        /// Local Area Network.
        /// </summary>
        LAN = 1,
        /// <summary>
        /// Local Host - 127.0.0.1.
        /// </summary>
        Local = 2
    }
}
