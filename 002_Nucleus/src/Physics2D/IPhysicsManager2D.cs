using System;

namespace Nucleus.Physics2D
{
    /// <summary>
    /// Interface for a physics simulation 2D that can have PhysicsObject2D objects. For example, Cameras in 2D have it.
    /// </summary>
    public interface IPhysicsManager2D : IEngineManager, IControl, INDisposable, IDisposable
    {
        /// <summary>
        /// Takes the concrete PhysicsObject2D, while the 3D manager takes the IPhysicObject3D
        /// interface.
        /// </summary>
        void AddObject(PhysicsObject2D ob);
    }
}
