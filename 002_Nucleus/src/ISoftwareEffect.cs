using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Interface for a complete software effect.
    /// </summary>
    public interface ISoftwareEffect
    {
        /// <summary>
        /// The device is passed in, so the vertex stage can read its viewport and state.
        /// </summary>
        Vector2 VertexShader(Vector3 inPosition, Vector2 inTexCoord, Vector3 inNormal, ISoftwareGraphicsDevice device);
        Color PixelShader(Vector3 position3D, Vector2 inTexCoord, Vector3 inNormal);
    }
}
