using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// Particle data struct to be used by all particle systems in the engine.
    /// </summary>
    public struct ParticleCPU
    {
        /// <summary>
        /// A full Matrix per particle carries position and orientation; Size is kept separately.
        /// </summary>
        public Matrix Transform;
        public Color Color;
        public float Size;
    }
}
