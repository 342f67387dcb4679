using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// Particle data struct to be used by all particle systems in the engine.
    /// </summary>
    public struct ParticleGPU
    {
        /// <summary>
        /// World space void position in the origin of the particle at the X,Y,Z components and its starting time at the W component.
        /// </summary>
        public Vector4 PositionTime;
        /// <summary>
        /// World space linear velocity of the particle at the X,Y,Z components and its starting size at the W component.
        /// </summary>
        public Vector4 LinearVelocitySize;
        /// <summary>
        /// Starting color of the particle.
        /// </summary>
        public Color StartColor;
    }
}
