namespace Nucleus
{
    public enum Platform
    {
        /// <summary>
        /// Windows is 0 and the default; stored values depend on member order.
        /// </summary>
        Windows,
        Xbox360,
        WindowsPhone7,
        WindowsPhone8,
        Silverlight,
        iOS,
        Android,        
        Windows8RT
    }
}
