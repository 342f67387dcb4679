using Microsoft.Xna.Framework;

namespace Nucleus.Physics3D
{
    /// <summary>
    /// Defines basic options of a physic simulation.
    /// </summary>
    public class PhysicSimulationOptions
    {
        /// <summary>
        /// No default is set here, so Gravity starts as Vector3.Zero.
        /// </summary>
        public Vector3 Gravity { get; set; }
    }
}
