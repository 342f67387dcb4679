namespace Nucleus
{
    /// <summary>
    /// Mouse button flag for both click and press to use in mouse events.
    /// </summary>
    public enum MouseHandlerButton
    {
        /// <summary>
        /// Values run 0 to 4 and are not bit flags, so buttons cannot be OR-combined.
        /// </summary>
        LeftButton,
        MiddleButton,
        RightButton,
        XButton1,
        XButton2
    }
}
