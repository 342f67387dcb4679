using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Plain particle data with no behavior. Whatever updates particles must advance Position and
    /// AliveTime itself. The white default Color leaves the rendering tag's color unchanged.
    /// </summary>
    public class Particle
    {
        /// <summary>
        /// The world space position
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// The time this particle is alive in seconds since creation
        /// </summary>
        public float AliveTime;

        /// <summary>
        /// Linear velocity
        /// </summary>
        public Vector3 LinearVelocity;

        /// <summary>
        /// The Color multiplied on top of the rendering tag's color
        /// </summary>
        public Color Color = Color.White;

        /// <summary>
        /// The render size
        /// </summary>
        public float Size = 1.0f;

        /// <summary>
        /// The object that holds information for rendering.
        /// </summary>
        public object RenderingTag;

    }
}
