using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;

namespace Nucleus.Physics3D
{
    /// <summary>
    /// Base class for static and dynamic objects in 3d physic engine.
    /// </summary>
    public class PhysicObject3D : IPhysicObject3D
    {
        /// <summary>
        /// General Event.
        /// </summary>
        public event SetIPhysicObject3D OnCollision;

        /// <summary>
        /// Mass of the item.
        /// </summary>
        public float Mass { get; set; }

        /// <summary>
        /// Type of physic object (Sphere/OCTree/etc).
        /// </summary>
        public Type Type { get; protected set; }

        /// <summary>
        /// Created in the constructor, so never null for a freshly built object.
        /// </summary>
        public PhysicObjectStatus Status { get; set; }

        /// <summary>
        /// A default material is assigned on construction.
        /// </summary>
        public PhysicsMaterial Material { get; set; }

        /// <summary>
        /// Position of the physic object.
        /// </summary>
        public virtual Vector3 Position { get; set; }

        /// <summary>
        /// Velocity of the physic object.
        /// </summary>
        public Vector3 LinearVelocity { get; set; }

        /// <summary>
        /// Angular Velocity of the physic object.
        /// </summary>
        public Vector3 AngularVelocity { get; set; }

        /// <summary>
        /// Orientation of the physic object.
        /// </summary>
        public Quaternion Orientation { get; set; }

        /// <summary>
        /// Bounds of the physic object.
        /// </summary>
        public BoundingBox Bounds { get; set; }


        /// <summary>
        /// Scale of the physic object.
        /// </summary>
        public virtual Vector3 Scale { get; set; }

        /// <summary>
        /// Starts as an empty list, never null after construction.
        /// </summary>
        public List<Intersection> Intersections { get; set; }

        /// <summary>
        /// Constructor of a physic object.
        /// </summary>
        public PhysicObject3D()
        {
            // Each object gets a unique identifier; subclasses such as OCTree overwrite it with a
            // fixed one.
            ID = Guid.NewGuid().ToString();
            // The virtual setter is called here, so a subclass override runs before the subclass
            // constructor body.
            ObjectType = PhysicObjectType.Dynamic;
            Intersections = new List<Intersection>();
            Status = new PhysicObjectStatus();
            Material = new PhysicsMaterial();
            Mass = 1f;

            // GetType returns the runtime type, so a subclass reports itself rather than this base
            // class.
            Type = this.GetType();
        }

        /// <summary>
        /// Object type.
        /// </summary>
        public virtual PhysicObjectType ObjectType { get; set; }

        /// <summary>
        /// Called when this object collides with another.
        /// </summary>
        public virtual void Collided(IPhysicObject3D other)
        {
            // Invoke special event.
            if (OnCollision != null)
            {
                // The handler is read and invoked without a local copy, so the event must not be
                // cleared from another thread between the check and the call.
                OnCollision(other);
            }
        }

       


        /// <summary>
        /// Ray test vs this object.
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="length"></param>
        /// <param name="inter"></param>
        /// <returns></returns>
        public virtual bool RayTest(Ray ray, float length, out Intersection inter)
        {
            // The base object never reports a hit; subclasses override this to test real geometry.
            inter = new Intersection();
            return false;
        }

        /// <summary>
        /// Object to string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only the object type is shown, so two objects of the same type print alike.
            return ObjectType.ToString();
        }

        /// <summary>
        /// Returns the object.
        /// </summary>
        public virtual object Object { get { return null; } }

        /// <summary>
        /// Nucleus identification 
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Updates the object.
        /// </summary>
        public virtual void Update()
        {

        }
 

        /// <summary>
        /// Returns physic ID.
        /// </summary>
        public string ID { get; set; }
    }
}
