namespace Nucleus
{
    /// <summary>
    /// Generic interface for watching if the object "wants" to be serialized.
    /// </summary>
    public interface INCanSerialize
    {
        /// <summary>
        /// Indicates if this object wants to be serialized.
        /// </summary>
        bool ShouldSerialize { get; set; }
    }
}
