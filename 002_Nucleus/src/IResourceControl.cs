namespace Nucleus
{
    /// <summary>
    /// Marks an object whose data the engine's resource handling reads and writes.
    /// </summary>
    public interface IResourceControl
    {
    }
}
