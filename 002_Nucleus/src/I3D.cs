namespace Nucleus
{
    /// <summary>
    /// Marks an object that lives in 3D space, as I2D marks the 2D ones.
    /// </summary>
    public interface I3D
    {
    }
}
