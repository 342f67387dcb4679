using System.Collections.Generic;



namespace Nucleus.Physics3D
{
    /// <summary>
    /// Interface for a Physics 3D Manager with an accumulated list of objects.
    /// </summary>
    public interface IPhysicsObjectManager3D
    {
        void AddObject(IPhysicObject3D obj);
        void RemoveObject(IPhysicObject3D obj);

        /// <summary>
        /// Keyed by string, so no two objects can share a key; the setter replaces the whole map.
        /// </summary>
        Dictionary<string, IPhysicObject3D> Objects { get; set; }
    }
}
