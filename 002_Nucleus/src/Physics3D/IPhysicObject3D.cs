using Microsoft.Xna.Framework;

namespace Nucleus.Physics3D
{
    /// <summary>
    /// Interface for a Physical 3D Object in a simulation.
    /// </summary>
    public interface IPhysicObject3D
    {
        string ID { get; set; }

        /// <summary>
        /// Object is read-only and set by the implementation; Tag is the settable slot for callers.
        /// </summary>
        object Object { get; }

        object Tag { get; set; }

        /// <summary>
        /// No range is enforced here; zero or negative mass is left to the implementation.
        /// </summary>
        float Mass { get; set; }

        /// <summary>
        /// The type of the object for collision response.
        /// </summary>
        PhysicObjectType ObjectType { get; set; }

        /// <summary>
        /// Position of the center of the object.
        /// </summary>
        Vector3 Position { get; set; }

        Vector3 LinearVelocity { get; set; }
        Vector3 AngularVelocity { get; set; }

        /// <summary>
        /// Normally, called once per frame to update the object.
        /// </summary>
        void Update();
    }
}
