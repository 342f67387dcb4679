namespace Nucleus
{
    /// <summary>
    /// The renderer an <see cref="IVectorRendererService"/> hands out. The code names it only as
    /// that service's property type and calls no member of it.
    /// </summary>
    public class VectorRenderer
    {
    }
}
