namespace Nucleus
{
    /// <summary>
    /// Enum with every possible stereoscopic method for rendering.
    /// </summary>
    public enum StereoscopicType
    {
        /// <summary>
        /// Side by side stereoscopic filter to use in 3D monitors.
        /// </summary>
        SBSVertical
    }
}
