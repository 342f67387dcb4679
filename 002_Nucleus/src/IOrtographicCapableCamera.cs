using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Interface for a Camera that supports orthographic projection.
    /// </summary>
    public interface IOrtographicCapableCamera
    {
        /// <summary>
        /// Indicates if the camera should Ortographic project instead of perspective.
        /// </summary>
        bool Ortographic { get; set; }
        /// <summary>
        /// Needed in Ortographic projection, since the result of the projection of the viewport was not like expected.
        /// </summary>
        Point? OrtographicViewportSize { get; set; }
    }
}
