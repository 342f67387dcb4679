namespace Nucleus
{
    public enum SpriteVisibility
    {
        /// <summary>
        /// Visible is 0, so a defaulted sprite visibility is Visible.
        /// </summary>
        Visible,
        /// <summary>
        /// Will not render in any way.
        /// </summary>
        Invisible,
        /// <summary>
        /// Will render only in Release.
        /// </summary>
        EditorVisible
    }
}
