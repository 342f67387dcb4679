using Microsoft.Xna.Framework;
namespace Nucleus.Physics2D
{
    /// <summary>
    /// Ray as origin, direction and length; Direction is not normalised here.
    /// </summary>
    public struct Ray2D
    {
        /// <summary>
        /// Position of the ray.
        /// </summary>
        public Vector2 Position { get; set; }
        /// <summary>
        /// Direction of the ray.
        /// </summary>
        public Vector2 Direction { get; set; }
        /// <summary>
        /// The ray length.
        /// </summary>
        public float Length { get; set; }
    }
}
