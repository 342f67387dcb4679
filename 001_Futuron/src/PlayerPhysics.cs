/*
 * Drives the player's movement through a collision sphere registered with the 3D physics manager.
 * Each Update sizes the sphere from the character. It then uses the contact normals and two
 * forward ray tests to decide whether the player is on ground, blocked by a wall, or airborne, and
 * adds a velocity change from the horizontal acceleration. It keeps the sphere inside the scene
 * bounds and returns the feet position. Dispose takes the sphere out of the manager again.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.Physics3D;
using Nucleus.Physics3D.Internal;

namespace Futuron
{
	public class PlayerPhysics : IDisposable
	{
		public CollisionSphere Sphere;

		/// <summary>
		/// Enabled means a Dynamic sphere; disabling makes it Static.
		/// </summary>
		public bool Enabled 
		{ 
			get 
			{ 
				return Sphere.ObjectType == PhysicObjectType.Dynamic; 
			} 
			
			set 
			{ 
				if(value)
					Sphere.ObjectType = PhysicObjectType.Dynamic;
				else
					Sphere.ObjectType = PhysicObjectType.Static;
			} 
		}

		public PlayerPhysics()
		{
			Sphere = new CollisionSphere();

			Core.Instance.PhysicsManager3D.AddObject(Sphere);
            
            Enabled = true;
		}

		public Vector3 Update()
		{
            var physics = Core.Instance.PhysicsManager3D;

            var player = Player.Current.Character;

            Sphere.Radius = player.CollisionRadius;

            var time = Core.Instance.GameTime.ElapsedSeconds();

            PlayerState ps = Player.Current.CurrentState;

            Vector3 move = Vector3.Zero;

            
            if (ps.MovementState.IsRun)
            {
                // Acceleration X and Y become world X and Z, then turn with the character's
                // orientation.
                Vector3 horizontal = Vector3.Transform(new Vector3(ps.HorizontalAcceleration.X, 0, ps.HorizontalAcceleration.Y), player.Orientation);

                bool inAir = true;
                bool onObject = false;
                for (int i = 0; i < Sphere.Intersections.Count; i++)
                {
                    Intersection contact = Sphere.Intersections[i];
                    
                    float dot = Vector3.Dot(contact.Normal, Vector3.Up);
                    
                    // A contact counts as ground when its normal is within about 53 degrees of
                    // straight up (dot product above 0.6).
                    if (dot > 0.6f)
                    {
                        onObject = true;
                        inAir = false;
                        break;
                    }
                }

                var pos = Sphere.Position - new Vector3(0, Sphere.Radius, 0);

                Ray blockRay = new Ray(pos + (Vector3.Up * (Player.Current.Character.Height * 0.2f)), Vector3.Normalize(horizontal));

                Ray blockRay2 = new Ray(pos + (Vector3.Up * (Player.Current.Character.Height * 0.8f)), Vector3.Normalize(horizontal));

                bool limit = false;

                // If the sphere touches something but has no ground contact, two rays of two radii
                // are cast forward from 20% and 80% of the character height. If both hit, it is a
                // wall. If only the low ray hits, or neither does, it is treated as standing.
                if(!onObject && Sphere.Intersections.Count != 0)
                {
                    float raySize = Sphere.Radius * 2;

                    Intersection lowHit;
                    
                    if (physics.RayTest(blockRay, raySize, out lowHit))
                    {
                        Intersection highHit;

                        if(physics.RayTest(blockRay2, raySize, out highHit))
                        {
                            limit = true;
                        }
                        else
                        {
                            onObject = true;
                        }
                    }
                    else
                    {
                        onObject = true;
                    }
                }

                // Ground movement uses MoveSpeed and airborne movement uses AirMoveSpeed. An
                // airborne player facing a wall gets no push.
                if (onObject)
                {
                    move = horizontal * player.MoveSpeed;
                }
                else if (inAir && !limit)
                {
                    move = horizontal * player.AirMoveSpeed;
                }

            }

			// The position is clamped before velocity is added, so the clamp applies to where the
			// sphere already is.
			Sphere.Position = Vector3.Clamp(Sphere.Position, SceneBase.Current.SceneBounds.Min, SceneBase.Current.SceneBounds.Max);

            // move is scaled by the frame time: a move of (0,0,10) at 0.016 s adds 0.16 to
            // velocity on Z.
            Sphere.LinearVelocity = Sphere.LinearVelocity + (time * move);

            // The point at the bottom of the sphere, one radius below its centre.
            var feet = Sphere.Position - new Vector3(0, Sphere.Sphere.Radius, 0);

            return feet;
		}
        
		public void Dispose()
		{
			Core.Instance.PhysicsManager3D.RemoveObject(Sphere);
		}
	}
}
