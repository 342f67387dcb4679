using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Generic interface for a light with intensity.
    /// </summary>
    public interface ILight
    {
        float Intensity { get; set; }
        /// <summary>
        /// A Vector3 color has no alpha channel; Intensity is kept separately.
        /// </summary>
        Vector3 Color { get; set; }
    }
}
