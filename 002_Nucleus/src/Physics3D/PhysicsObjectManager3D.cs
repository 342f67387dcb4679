using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Nucleus.Physics3D
{
    public class PhysicsObjectManager3D : IPhysicsObjectManager3D
    {
        /// <summary>
        /// Objects are keyed by their ID, so IDs must be unique and non-null.
        /// </summary>
        public Dictionary<string, IPhysicObject3D> Objects { get; set; }

        public PhysicsObjectManager3D()
        {
            Objects = new Dictionary<string, IPhysicObject3D>();
        }

        /// <summary>
        /// Adding an ID that is already present is silently ignored. The object that is already
        /// stored is kept.
        /// </summary>
        public void AddObject(IPhysicObject3D obj)
        {
            // A scene built on a loader thread adds its objects while the game's thread steps the
            // physics, which copies the objects under the same lock.
            lock (Objects)
            {
                //object already exists
                if (!Objects.ContainsKey(obj.ID))
                {
                    Objects.Add(obj.ID, obj);
                }
            }
        }

        public void RemoveObject(IPhysicObject3D obj)
        {
            // Removal happens only if this exact object is stored. The removal itself is by ID.
            lock (Objects)
            {
                if (Objects.Values.Contains(obj))
                {
                    Objects.Remove(obj.ID);
                }
            }
        }
    }
}
