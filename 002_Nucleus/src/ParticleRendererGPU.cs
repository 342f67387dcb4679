using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;

namespace Nucleus
{
    /// <summary>
    /// Stores Data from the particles.
    /// </summary>
    public class ParticleGPUData
    {
        public ParticleGPU[] Particles;

        public ParticleGPUData(int length)
        {
            this.Particles = new ParticleGPU[length];
        }
    }



    /// <summary>
    /// Draws each particle as an instanced quad. The shader animates particles from spawn time, so
    /// the CPU uploads a particle only when it spawns.
    /// </summary>
    public class ParticleRendererGPU : IParticleRenderer, INUpdateable, IDisposable
    {
        /// The effect used to 
        /// draw the particle quads.
        public Effect GPUEffect = null;

        /// <summary>
        /// Gets or sets the vertex buffer.
        /// </summary>
        /// <value>
        /// The vertex buffer.
        /// </value>
        public VertexBuffer VertexBuffer { get; set; }

        /// <summary>
        /// Gets or sets the index buffer.
        /// </summary>
        /// <value>
        /// The index buffer.
        /// </value>
        public IndexBuffer IndexBuffer { get; set; }

        /// <summary>
        /// Gets the instance vertex buffer.
        /// </summary>
        /// <value>
        /// The instance vertex buffer.
        /// </value>
        public DynamicVertexBuffer InstanceVertexBuffer { get; protected set; }

        /// <summary>
        /// The vertex declaration
        /// </summary>
        public readonly VertexDeclaration InstanceVertexDeclaration = new VertexDeclaration
            (
                        new VertexElement(0,
                            VertexElementFormat.Vector4,
                            VertexElementUsage.Fog, 0),
                        new VertexElement(16,
                            VertexElementFormat.Vector4,
                            VertexElementUsage.Fog, 1),
                        new VertexElement(32,
                            VertexElementFormat.Color,
                            VertexElementUsage.Fog, 2)
            );

        /// <summary>
        /// You have the option 
        /// to check less particles.
        /// </summary>
        public int ParticlesToCheck = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParticleRendererGPU" /> class.
        /// </summary>
        public ParticleRendererGPU()
        {
            // 4 vertices
            VertexPositionTexture[] vertices = new VertexPositionTexture[]
            {
                new VertexPositionTexture(
                    new Vector3(1,-1,0), new Vector2(1,1)),
                    new VertexPositionTexture(
                    new Vector3(-1,-1,0), new Vector2(0,1)),
                    new VertexPositionTexture(
                    new Vector3(-1,1,0), new Vector2(0,0)),
                    new VertexPositionTexture(
                    new Vector3(1,1,0), new Vector2(1,0))
            };

            // 6 indices of vertices.
            short[] indices = new short[] { 0, 1, 2, 2, 3, 0 };

            // Shared quad geometry, stream 0; the per-particle data goes in the instance stream.
            VertexBuffer = new VertexBuffer(Core.Instance.GraphicsDevice,
                VertexPositionTexture.VertexDeclaration,
                vertices.Length,
                BufferUsage.None);

            VertexBuffer.SetData<VertexPositionTexture>(vertices);

            IndexBuffer = new IndexBuffer(Core.Instance.GraphicsDevice,
                    IndexElementSize.SixteenBits,
                    indices.Length,
                    BufferUsage.None);

            IndexBuffer.SetData<short>(indices);

            // Starts with 2 instances; DrawEmitter recreates it to match the emitter's particle
            // count.
            InstanceVertexBuffer =
                new DynamicVertexBuffer(Core.Instance.GraphicsDevice,
                                        InstanceVertexDeclaration,
                                        2, BufferUsage.None);

            GPUEffect = Core.Instance.ContentManager.Load<Effect>
                (@"shaders\particle\GPUEffect").Clone();
        }


        /// <summary>
        /// The time for determining
        /// the old particles.
        /// </summary>
        public float Time = 0;

        /// <summary>
        /// Updates the particle renderer.
        /// </summary>
        public void Update()
        {
            // Running renderer clock in seconds. Spawn times are stamped with it and ages are
            // measured against it, so it must never be reset while particles are alive.
            Time += Core.Instance.GameTime.GetElapsedTotalSeconds();
        }

        /// <summary>
        /// Releases resources.
        /// </summary>
        public void Dispose()
        {
            // Assumes every resource was created. The effect is a private clone of the loaded
            // asset, so disposing it here does not affect other users of that asset.
            if (!GPUEffect.IsDisposed)
                GPUEffect.Dispose();

            if (!VertexBuffer.IsDisposed)
                VertexBuffer.Dispose();

            if (!IndexBuffer.IsDisposed)
                IndexBuffer.Dispose();

            if (!InstanceVertexBuffer.IsDisposed)
                InstanceVertexBuffer.Dispose();
        }

        /// <summary>
        /// Releases emitter resources.
        /// </summary>
        /// <param name="emitter">The emitter.</param>
        public void Dispose(ParticleEmitter emitter)
        {
        }

        /// <summary>
        /// Particle instanciated, assign 
        /// the random position texture coords.
        /// </summary>
        /// <param name="emitter">The emitter.</param>
        /// <param name="particle">The particle.</param>
        /// <param name="index">The index.</param>
        public void SpawnedParticle(ParticleEmitter emitter, Particle particle, int index)
        {
            // Creates the per-emitter array on first spawn, so RenderingTag must be either null or
            // a ParticleGPUData.
            EnsureRenderingData(emitter);

            // Build a ParticleGPU-version of the Particle
            ParticleGPU gpuParticle = new ParticleGPU();

            // W holds the spawn time; age is Time minus W.
            gpuParticle.PositionTime = new Vector4(particle.Position, Time);

            gpuParticle.LinearVelocitySize = new Vector4(particle.LinearVelocity,
                particle.Size);

            gpuParticle.StartColor = particle.Color;

            ParticleGPUData data = (ParticleGPUData)emitter.RenderingTag;

            // The index must be below the emitter's Particles.Length at the time the data was
            // created.
            data.Particles[index] = gpuParticle;
        }

        /// <summary>
        /// Checks if the emitter has
        /// the Rendering data instanciated
        /// </summary>
        /// <param name="emitter">The emitter.</param>
        private void EnsureRenderingData(ParticleEmitter emitter)
        {
            ParticleGPUData data;
            if (emitter.RenderingTag == null)
            {
                // Sized to the emitter's pool at first use; DrawEmitter resizes it later if the
                // pool changes.
                data = new ParticleGPUData(emitter.Particles.Length);
                emitter.RenderingTag = data;
            }
        }

        /// <summary>
        /// Draws the emitter.
        /// </summary>
        /// <param name="emitter">The emitter.</param>
        /// <param name="camera">The camera.</param>
        public void DrawEmitter(ParticleEmitter emitter, ICamera3D camera)
        {
            // Nothing to draw or expire.
            if (emitter.ActiveParticles == 0)
                return;

            EnsureRenderingData(emitter);

            ParticleGPUData data = (ParticleGPUData)emitter.RenderingTag;

            // resize if needed
            if (data.Particles.Length != emitter.Particles.Length)
            {
                Array.Resize(ref data.Particles, emitter.Particles.Length);
            }

            // The instance buffer must hold one entry per pool slot, so a pool size change costs a
            // buffer reallocation.
            if (InstanceVertexBuffer.VertexCount != data.Particles.Length)
            {
                InstanceVertexBuffer.Dispose();
                InstanceVertexBuffer =
                    new DynamicVertexBuffer(Core.Instance.GraphicsDevice,
                                            InstanceVertexDeclaration,
                                            data.Particles.Length,
                                            BufferUsage.WriteOnly);
            }

            // circular array. if the last active particle is
            // smaller than the first, it means it looped in the InstanceVertexBuffer,
            // and the remaining ascending part is in the top end of the vertex array.
            //
            //  <particle instances = 5 (2->7 interval) >
            //
            // | n | n |   |   |   |   |   | n |
            // |               ^           ^
            //            last              first
            // | \ |    (Part1)   |  (Part2)  | /
            //         stored values. 
            // <--  last--      *      --first-->
            // In this case last < first. Its a looping vertex buffer so first > last.

            bool isNormalized = true;

            // n marks free space to fill in. 
            // we need to determine the free space by
            // checking what particles are there and if they are instanced
            // totaly sufficent.
            if (emitter.LastActiveParticle - emitter.FirstActiveParticle <= 0)
            {
                isNormalized = false;
            }

            // shortcuts
            int last = emitter.LastActiveParticle;
            int first = emitter.FirstActiveParticle;



            if (isNormalized)
            {
                // Part1
                InstanceVertexBuffer.SetData<ParticleGPU>(
                    data.Particles, first, last - first);

                // Check if dead
                for (int i = first; i < Math.Min(first + ParticlesToCheck, last); i++)
                {
                    ParticleGPU particle = data.Particles[i];

                    // check if its dead
                    float In = Time - particle.PositionTime.W;

                    // Age is in seconds; for example, spawned at Time 2.0 and now 5.5 gives 3.5,
                    // which expires when MaxTime is 3.
                    if (In > emitter.Properties.MaxTime)
                    {
                        // remove at the polling stack
                        emitter.RemoveParticle(i);
                    }
                }
            }
            else
            {
                // if there has been particles after the first, 
                // then can upload 2 parts of the buffer. From Start to Last.
                if (last > 0)
                {
                    // The wrapped head, slots 0 to last-1, goes first in the instance buffer.
                    InstanceVertexBuffer.SetData<ParticleGPU>(
                    data.Particles, 0, last);
                }

                int stride = InstanceVertexDeclaration.VertexStride;

                // we need to move the pointer to the first particle
                // from the last one. Move particle count * stride amount
                if (first < emitter.MaxParticles)
                {
                    // Part2
                    InstanceVertexBuffer.SetData<ParticleGPU>(
                        last * stride,
                    data.Particles,
                    first,
                    emitter.MaxParticles - first,
                    stride);
                }

                int checks = 0;

                // Checks from the oldest particle toward the end of the pool, then wraps below to
                // the start for whatever check budget remains.
                for (int i = first; i < Math.Min(first + ParticlesToCheck, emitter.MaxParticles); i++)
                {
                    ParticleGPU particle = data.Particles[i];

                    // check if its dead
                    float In = Time - particle.PositionTime.W;

                    if (In > emitter.Properties.MaxTime)
                    {
                        // remove at the polling stack
                        emitter.RemoveParticle(i);
                    }
                    checks++;
                }

                // check the rest from the begining.
                if (checks < ParticlesToCheck)
                {
                    for (int i = 0; i < Math.Min(ParticlesToCheck - checks, last); i++)
                    {
                        ParticleGPU particle = data.Particles[i];

                        // check if its dead
                        float In = Time - particle.PositionTime.W;

                        if (In > emitter.Properties.MaxTime)
                        {
                            // remove at the polling stack
                            emitter.RemoveParticle(i);
                        }
                    }

                }

            }

            // If the action made the pool empty, return
            if (emitter.ActiveParticles == 0)
                return;


            GraphicsDevice device = Core.Instance.GraphicsDevice;

            // Set up vertices
            device.SetVertexBuffers(
                new VertexBufferBinding(VertexBuffer, 0, 0),
                new VertexBufferBinding(InstanceVertexBuffer, 0, 1));

            // Set up indices
            device.Indices = IndexBuffer;

            // Set effect parameters
            GPUEffect.Parameters["View"].SetValue(camera.View);
            GPUEffect.Parameters["Projection"].SetValue(camera.Projection);
            GPUEffect.Parameters["World"].SetValue(Matrix.Identity);
            GPUEffect.Parameters["Texture"].SetValue(emitter.Properties.Texture);
            GPUEffect.Parameters["Gravity"].SetValue(emitter.Properties.Gravity);

            GPUEffect.Parameters["CurrentTime"].SetValue(Time);
            GPUEffect.Parameters["StartColor"].SetValue(emitter.Properties.StartColor.ToVector4());
            GPUEffect.Parameters["EndColor"].SetValue(emitter.Properties.EndColor.ToVector4());
            GPUEffect.Parameters["StartFadeTime"].SetValue(emitter.Properties.StartFadeOutTime);
            GPUEffect.Parameters["MaxTime"].SetValue(emitter.Properties.MaxTime);
            GPUEffect.Parameters["RangeFromFadeToEnd"].SetValue(emitter.Properties.DifferenceFromFadeOutToEnd);
            GPUEffect.Parameters["LinearVelocityLoss"].SetValue(emitter.Properties.LinearVelocityLoss);
            GPUEffect.Parameters["TimeToDefaultColor"].SetValue(emitter.Properties.TimeToDefaultColor);

            // alpha clip (Discard mode if alphaBlending enabled)
            bool alphaClip = false;
            GPUEffect.Parameters["AlphaClip"].SetValue(alphaClip);

            Core.Instance.GraphicsDevice.BlendState = emitter.Properties.BlendState;
            Core.Instance.GraphicsDevice.DepthStencilState = emitter.Properties.DepthStencil;

            // Draw instances
            for (int i = 0; i < GPUEffect.CurrentTechnique.Passes.Count; i++)
            {
                EffectPass pass = GPUEffect.CurrentTechnique.Passes[i];
                pass.Apply();

                // Two triangles per quad, drawn ActiveParticles times from the packed start of the
                // instance buffer.
                Core.Instance.GraphicsDevice.DrawInstancedPrimitives(
                    PrimitiveType.TriangleList, 0, 0, VertexBuffer.VertexCount,
                    0, 2, emitter.ActiveParticles);

            }
        }

    }
}
