namespace Nucleus
{
    /// <summary>
    /// Simplest interface for objects that are updated, as to the update thread.
    /// </summary>
    public interface INUpdateable
    {
        /// <summary>
        /// Updates the object.
        /// </summary>
        void Update();
    }
}
