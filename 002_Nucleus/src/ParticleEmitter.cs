using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Nucleus
{
	/// <summary>
	/// Emits Particles of a specific type, from some attributes. This is the new way of doing particles.
	/// You can add several of these to an existing particle system so that they share the same effects file
	/// </summary>
	public class ParticleEmitter : BaseControl
	{
		/// <summary>
		/// Index of the First Non Attacche Active Siprites
		/// </summary>
		public int FirstActiveParticle {get;protected set; }
		
		/// <summary>
		/// Index of the First Non Attacche New Active Siprites
		/// </summary>
		public int NewActiveParticle {get;protected set; }
		
		/// <summary>
		/// Index of the Last Active NonAttached Sprite
		/// </summary>
		public int LastActiveParticle {get;protected set; }
		
		/// <summary>
		/// Total Number of Active Attached Sprites
		/// </summary>
		public int ActiveParticles {get; protected set; }

		/// <summary>
		/// The Sprite RenderData access
		/// </summary>
		public Particle[] Particles;
		
		/// <summary>
		/// The maximum sprites allowed
		/// </summary>
		protected int maxParticles;
		
		/// <summary>
		/// Resizing keeps existing entries up to the new length and drops the rest; the index
		/// counters are not clamped, so shrinking below LastActiveParticle leaves it out of range.
		/// </summary>
		public int MaxParticles {
			get { return maxParticles; }
			set {
				maxParticles=value;
				Array.Resize<Particle>(ref Particles, value);
			}
		}
		
		/// <summary>
		/// Rendering Tag, used for reference by renderer to draw
		/// </summary>
		public	object RenderingTag {get;set;}
		
		/// <summary>
		/// Parent ParticleSystem
		/// </summary>
		public ParticleSystem Parent {get;set;}
		
		/// <summary>
		/// Properties for emitting the particles
		/// </summary>
		public ParticleEmitterProperties Properties {get;set;}
		
		/// <summary>
		/// Registers with the parent before the particle array exists, so parent must be non-null
		/// and must not touch Particles during AddParticleEmitter.
		/// </summary>
		public ParticleEmitter(int MaxParticles, ParticleSystem parent)
		{
			Properties = new ParticleEmitterProperties();
			Parent = parent; 
						
			parent.AddParticleEmitter(this); // automatícally add me to my parent
			
			//Set the structures
			Particles = new Particle[MaxParticles];
			maxParticles=MaxParticles;
		}
		
		/// <summary>
		/// Lets the parent's renderer release whatever it holds for this emitter when the engine
		/// resets.
		/// </summary>
		public override void EngineReset ()
		{
			base.EngineReset ();
			
			//The Particle system renderer is eligible for this control ? 
			// if it is then inform it this control is about to be removed from world
			Parent.Renderer.Dispose(this);
		}
		
		/// <summary>
		/// Emitis a particle from the specified
		/// </summary>
		/// <param name="startPosition">
		/// A <see cref="Vector3"/>
		/// </param>
		/// <param name="startVelocity">
		/// A <see cref="Vector3"/>
		/// </param>
		public void EmitParticle(Vector3 startPosition, Vector3 startVelocity)
		{
			//Emits particles
			if(ActiveParticles < Particles.Length)
			{
				// The count rises before the slot is filled; a throw from SpawnArea or the
				// renderer below leaves ActiveParticles one too high.
				ActiveParticles++; // increments new active particle
				
				Particle part = new Particle();
				Particles[LastActiveParticle]=part;
				
				//if the part spawn area is null
				if(Properties.SpawnArea == null)
				part.Position=startPosition; //sets it position as the start position
				
				//else if it has
				else
				part.Position = Properties.SpawnArea.GetParticlePosition(startPosition);
				
				// Random spread is added on top of the caller's velocity, so startVelocity sets
				// the mean direction.
				part.LinearVelocity = startVelocity + RandomUtil.RandomVector3(Properties.MinLinearVelocity, Properties.MaxLinearVelocity, 100f);
				part.Size = RandomUtil.Next(Properties.MinSize, Properties.MaxSize, 100f);
				
				//Add this to the parent particle system for rendering
				Parent.Renderer.SpawnedParticle(this, part, LastActiveParticle);
				
				// LastActiveParticle is a ring index: with 100 slots, after writing slot 99 it
				// wraps to 0. The ActiveParticles guard stops a wrap from overwriting a live slot
				// while the buffer is full.
				LastActiveParticle++;
				if(LastActiveParticle == Particles.Length)
				LastActiveParticle=0;
			}
		}
		
		/// <summary>
		/// Expects removals in emit order; FirstActiveParticle is set to the slot after the removed
		/// one, not tracked independently. Removing the same index twice still decrements
		/// ActiveParticles twice.
		/// </summary>
		public void RemoveParticle(int index)
		{
			//Remove Particle
			ActiveParticles-=1;
			FirstActiveParticle=index+1;
			NewActiveParticle++;
			if(FirstActiveParticle >= Particles.Length)
			{
				// On wrap, FirstActiveParticle becomes the removals counted past the buffer size,
				// floored at 0: with MaxParticles 100 and 103 removals it becomes 3.
				FirstActiveParticle = Math.Max(0, NewActiveParticle-MaxParticles); //Reset my index
				NewActiveParticle=0;
			}
			
			//Remove from ram by setting null
			Particles[index] = null;
		}

	}
}
