using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Interface for an effect that supports point lights (deferred).
    /// </summary>
    public interface IPointLightEffect
    {
        /// <summary>
        /// Two positions are set on the effect: the viewer's and the light's.
        /// </summary>
        Vector3 EyePosition { get; set; }
        Vector3 Position { get; set; }
    }
}
