namespace Nucleus
{
    /// <summary>
    /// Enum to indicates how the Mouse is interacting with an Object.
    /// </summary>
    public enum MouseIntersection
    {
        /// <summary>
        /// Mouse is outside rectangle
        /// </summary>
        Out, 
        /// <summary>
        /// Mouse is over rectangle
        /// </summary>
        Over, 
        /// <summary>
        /// Mouse is over rectangle with LeftButton pressed
        /// </summary>
        OverDown
    }
}
