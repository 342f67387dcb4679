using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Nucleus;
using Nucleus.Physics3D.Internal;

namespace Nucleus.Physics3D
{
    /// <summary>
    /// PhysicsManager is the the engine manager which is in charge of
    /// managing the physics in the system.
    /// </summary>
    public class PhysicsManager3D : BaseControl, IPhysicsManager3D
    {
        /// <summary>
        /// Return the PhysicsManager's options.
        /// </summary>
        public PhysicSimulationOptions Options { get; set; }

        /// <summary>
        /// Obtain the PhysicObjectManager.
        /// </summary>
        public IPhysicsObjectManager3D ObjectManager { get; protected set; }

        /// <summary>
        /// Obtain the Vertices of the collider
        /// </summary>
        public List<Vector3> Vertices { get; set; }

        /// <summary>
        /// Obtain the indices of the collider
        /// </summary>
        public List<int> Indices { get; set; }

        /// <summary>
        /// Outer key is the exact runtime type of the dynamic object; inner key is the exact type
        /// of the object it is tested against.
        /// </summary>
        public Dictionary<Type, SolverDictionary> Solvers { get; protected set; }

        public PhysicsManager3D()
        {
            Vertices = new List<Vector3>();
            Indices = new List<int>();
            Solvers = new Dictionary<Type, SolverDictionary>();
            ObjectManager = new PhysicsObjectManager3D();
            Options = new PhysicSimulationOptions();
            Options.Gravity = new Vector3(0f, -10f, 0f);
            MakeDefaultSolvers();
        }

        /// <summary>
        /// Only spheres have a full table (octree, box, sphere, bbox). Boxes can only be solved
        /// against spheres. Update looks types up with GetType(), so a dynamic object of any other
        /// type, or an unlisted pair, throws KeyNotFoundException. Subclasses do not match their
        /// base type's entry.
        /// </summary>
        protected virtual void MakeDefaultSolvers()
        {
            var boxType = typeof(CollisionBox);
            var sphereType = typeof(CollisionSphere);
            var octreeType = typeof(OCTree);
            var bboxType = typeof(CollisionBBox);

            var sphereBoxSolver = new SphereBoxSolver();
            var sphereBBoxSolver = new SphereBBoxSolver();
            var sphereOCTreeSolver = new SphereOCTreeSolver();
            var sphereSphereSolver = new SphereSphereSolver();

            var sphereSolvers = new SolverDictionary();
            sphereSolvers.Add(octreeType, sphereOCTreeSolver);
            sphereSolvers.Add(boxType, sphereBoxSolver);
            sphereSolvers.Add(sphereType, sphereSphereSolver);
            sphereSolvers.Add(bboxType, sphereBBoxSolver);
            

            Solvers.Add(sphereType, sphereSolvers);

            var boxSolvers = new SolverDictionary();
            // The same SphereBoxSolver instance serves both orders. Solve always receives the
            // dynamic object first.
            boxSolvers.Add(sphereType, sphereBoxSolver);

            Solvers.Add(boxType, boxSolvers);
        }

        /// <summary>
        /// Add colliders to the physics world.
        /// </summary>
        /// <param name="colliderSettings"></param>
        public void AddColliders(ColliderSettings colliderSettings)
        {
            Vertices.AddRange(colliderSettings.Vertices);
            Indices.AddRange(colliderSettings.Indices);
        }

        /// <summary>
        /// Colliders from a 3d model are not added; this does nothing.
        /// </summary>
        /// <param name="model"></param>
        public void AddColliders(Model model)
        {
        }

        /// <summary>
        /// Only the options and gravity are restored; objects, colliders and solvers stay as they
        /// are.
        /// </summary>
        public void Reset()
        {
            Options = new PhysicSimulationOptions();
            Options.Gravity = new Vector3(0f, -10f, 0f);
        }

        /// <summary>
        /// This function sets the physic object with this manager.
        /// </summary>
        /// <param name="obj"></param>
        public void AddObject(IPhysicObject3D obj)
        {
            ObjectManager.AddObject(obj);
        }

        /// <summary>
        /// Removes a physic object from this manager.
        /// </summary>
        /// <param name="obj"></param>
        public void RemoveObject(IPhysicObject3D obj)
        {
            ObjectManager.RemoveObject(obj);
        }

        /// <summary>
        /// Ray test against the physic objects: the nearest hit within length, with the object hit.
        /// </summary>
        public bool RayTest(Microsoft.Xna.Framework.Ray ray, float length, out Intersection inter)
        {
            inter = new Intersection();
            bool found = false;
            foreach (var obj in ObjectManager.Objects.Values.OfType<PhysicObject3D>())
            {
                Intersection hit;
                if (obj.RayTest(ray, length, out hit) && (!found || hit.Depth < inter.Depth))
                {
                    hit.Object = obj;
                    inter = hit;
                    found = true;
                }
            }
            return found;
        }

        #region IEngineManager Members

        public override void Update()
        {
            // t is elapsed seconds and g is this frame's velocity change. For example, 1/30 s
            // gives g = (0, -0.333, 0).
            var t = Core.Instance.GameTime.GetElapsedTotalSeconds();
            var g = Options.Gravity * t;

            // ToList copies the objects, so changes to the manager during this pass do not alter
            // the list being walked; the copy takes the lock that adds and removes take.
            List<IPhysicObject3D> objects;
            lock (ObjectManager.Objects)
                objects = ObjectManager.Objects.Values.ToList();

            // Every object updates before any is moved, so the solvers see this frame's state.
            for (int i = 0; i < objects.Count; i++)
            {
                var obj = objects[i];
                obj.Update();
                // Intersections hold this step's contacts only, as the solvers find them anew.
                (obj as PhysicObject3D)?.Intersections.Clear();
            }

            for (int i = 0; i < objects.Count; i++)
            {
                IPhysicObject3D obj = objects[i];

                if (obj.ObjectType == PhysicObjectType.Dynamic)
                {
                    // Gravity is added before the solvers run, so they act on a velocity that
                    // already includes it.
                    obj.LinearVelocity += g;

                    var solver = Solvers[obj.GetType()];
                    var dt = t;

                    for (int j = 0; j < objects.Count; j++)
                    {
                        if (j != i)
                        {
                            var other = objects[j];

                            var sol = solver[other.GetType()];

                            // dt is passed by ref, so a solver may shorten it. The shortened value
                            // carries on to later pairs and this object's move, while g keeps the
                            // full-frame value.
                            sol.Solve(obj, other, ref dt);

                        }
                    }

                    // Only dynamic objects are integrated; other object types never move here.
                    obj.Position += obj.LinearVelocity * dt;
                }   
            }

            base.Update();
        }

        #endregion
    }
}
