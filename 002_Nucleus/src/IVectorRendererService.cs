namespace Nucleus
{
    /// <summary>
    /// Service for an object that has a <see cref="VectorRenderer"/>.
    /// </summary>
    public interface IVectorRendererService
    {
        /// <summary>
        /// Read-only; consumers use the renderer but cannot replace it.
        /// </summary>
        VectorRenderer VectorRenderer { get; }
    }
}
