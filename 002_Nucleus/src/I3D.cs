namespace Nucleus
{
    /// <summary>
    /// Marks an object placed in 3D space, as I2D does for 2D ones. IActor and IModelActor carry
    /// the members.
    /// </summary>
    public interface I3D
    {
    }
}
