namespace Nucleus
{
    /// <summary>
    /// Every existing way to manipulate a <see cref="IActor"/>.
    /// </summary>
    public enum ManipulationMode3D
    {
        /// <summary>
        /// Translation is 0, so it is the default value of this enum.
        /// </summary>
        Translation,
        Rotation,
        Scale,
        UniformScale
    }
}
