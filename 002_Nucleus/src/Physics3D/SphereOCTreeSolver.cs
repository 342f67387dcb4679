/*
 * Resolves a moving sphere against an octree. The solver casts A to CollisionSphere and B to
 * OCTree, and lets the octree move the sphere and adjust its velocity using the solver's friction.
 * It then writes both back and records every resulting intersection on both objects. Nothing
 * happens until the octree reports it is loaded.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Nucleus.Physics3D.Internal;

namespace Nucleus.Physics3D {
	public class SphereOCTreeSolver : IPhysicsSolver {
		public float Friction;
		public SphereOCTreeSolver(){
			this.Friction = 1;
		}
		public void Solve(IPhysicObject3D A, IPhysicObject3D B, ref float dt){
			// The casts throw InvalidCastException if the pair arrives in the other order or holds
			// other types.
			OCTree octree = (OCTree)B;
			if(!octree.IsLoaded)
				return;

			CollisionSphere mysphere = (CollisionSphere)A;
			var vel = mysphere.LinearVelocity;
			var sphere = mysphere.Sphere;
			List<OCTreeIntersection> intersections = new List<OCTreeIntersection>();
			
			// Sphere and velocity are copied into locals first because ref arguments need
			// variables, not properties; the updated values are written back afterwards.
			octree.MoveSphere(ref sphere, ref vel, this.Friction, ref intersections);
			mysphere.LinearVelocity = vel;
			mysphere.Sphere = sphere;
			
			for (int i = 0; i < intersections.Count; i++) {
				OCTreeIntersection intr = intersections[i];
				//Transform to intersection..
				Intersection inter = intr.ToIntersection();
				mysphere.Intersections.Add(inter);
				octree.Intersections.Add(inter);
			}
			
			
		}
	}
}
