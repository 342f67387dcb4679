using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Tells the renderer if objects should be rendered by hardware occlusion.
    /// It's still experimental and requires an Xbox 360 to run.
    /// </summary>
    public interface IOcclusionCuller : IIrisManager
    {
        /// <summary>
        /// Can be toggled directly, without going through ApplyOptions.
        /// </summary>
        bool Enabled { get; set; }
    }
}
