using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// Interface for a simulated GraphicDevice capable of rendering to program on memory without need of shaders.
    /// </summary>
    public interface ISoftwareGraphicsDevice
    {
        Viewport Viewport { get; }
        void ApplyEffect(ISoftwareEffect effect);
        void SetInternalResolution(int width, int height);
        void Clear(Color color);
        /// <summary>
        /// Takes one normal per triangle rather than one per vertex; the eye position is passed on
        /// each call.
        /// </summary>
        void DrawTriangle(Vector3 point0, Vector3 point1, Vector3 point2, Vector2 texCoord0, Vector2 texCoord1, Vector2 texCoord2, Vector3 normal, Vector3 eyePosition);
    }
}
