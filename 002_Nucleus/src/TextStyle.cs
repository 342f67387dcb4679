namespace Nucleus
{
    /// <summary>
    /// Enum for styling how a text is aligned with its position.
    /// </summary>
    public enum TextStyle
    {
        /// <summary>
        /// Left is 0, so text aligns left unless another style is set.
        /// </summary>
        Left,
        Center,
        Right
    }
}
