/*
 * Contract for a 3D physics simulation that is also an engine manager, a control and disposable.
 * It carries simulation options and an object manager, casts rays of a given length that report an
 * Intersection through an out parameter, and adds or removes physic objects.
 */
using Microsoft.Xna.Framework;

using Nucleus.Physics3D;

using System;




namespace Nucleus.Physics3D
{
    /// <summary>
    /// Interface for a physics simulation 3D.
    /// </summary>
    public interface IPhysicsManager3D : IEngineManager, IControl, INDisposable, IDisposable
    {
        PhysicSimulationOptions Options { get; set; }

        IPhysicsObjectManager3D ObjectManager { get; }

        bool RayTest(Ray ray, float length, out Intersection inter);

        void AddObject(IPhysicObject3D obj);
        void RemoveObject(IPhysicObject3D obj);
    }
}
