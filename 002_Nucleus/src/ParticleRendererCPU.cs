/*
 * Draws particle emitters by hardware instancing, working out each particle's motion, lifetime and
 * colour on the CPU every frame. DrawEmitter keeps a ParticleCPUData array in each emitter's
 * RenderingTag and runs UpdateParticle on every live slot. It writes the resulting transform,
 * colour and size at the particle's own index, then copies the active range into one dynamic
 * instance buffer that every emitter shares. It then draws the shared two-triangle quad once per
 * active particle. The emitter's particle array is read as a ring running from FirstActiveParticle
 * to LastActiveParticle.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// A ParticleRenderer that calculates alpha, and worldmatrices as a shader
    /// </summary>
    public class ParticleRendererCPU : IParticleRenderer
    {
        /// <summary>
        /// The effect used for rendering this particle system
        /// </summary>
        public Effect CPUEffect;

        public VertexBuffer VertexBuffer { get; set; }
        public IndexBuffer IndexBuffer { get; set; }
        public DynamicVertexBuffer InstanceVertexBuffer { get; protected set; }

        /// <summary>
        /// Each instance record is 72 bytes: four Vector4 rows of the world matrix at offsets 0,
        /// 16, 32 and 48 tagged BlendWeight 0 to 3, a packed colour at 64, and a single-float size
        /// at 68 tagged Fog. ParticleCPU values uploaded to the instance buffer are read through
        /// this layout.
        /// </summary>
        public readonly VertexDeclaration InstanceVertexDeclaration = new VertexDeclaration
        (
            //World Matrix
            new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0),
            new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 1),
            new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 2),
            new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 3),

            //Color
            new VertexElement(64, VertexElementFormat.Color, VertexElementUsage.Color, 0),

            //Size
            new VertexElement(68, VertexElementFormat.Single, VertexElementUsage.Fog, 0)
        );

        /// <summary>
        /// CTOR
        /// </summary>
        public ParticleRendererCPU()
        {
            // The quad spans -1 to 1 in x and y, with v flipped so the top edge (y = 1) gets v =
            // 0. The indices 0,1,2 and 2,3,0 split it into two triangles.
            VertexPositionTexture[] vertices =
            {
                new VertexPositionTexture(new Vector3(1,-1,0), new Vector2(1,1)),
                new VertexPositionTexture(new Vector3(-1,-1,0), new Vector2(0,1)),
                new VertexPositionTexture(new Vector3(-1,1,0), new Vector2(0,0)),
                new VertexPositionTexture(new Vector3(1,1,0), new Vector2(1,0)),
            };

            short[] indices =
            {
                0,1,2,
                2,3,0
            };

            VertexBuffer = new VertexBuffer(Core.Instance.GraphicsDevice, VertexPositionTexture.VertexDeclaration, vertices.Length, BufferUsage.None);
            VertexBuffer.SetData(vertices);

            IndexBuffer = new IndexBuffer(Core.Instance.GraphicsDevice, IndexElementSize.SixteenBits, indices.Length, BufferUsage.None);
            IndexBuffer.SetData(indices);

            // The starting capacity of two instances is replaced in DrawEmitter whenever it
            // differs from the emitter's particle count.
            InstanceVertexBuffer = new DynamicVertexBuffer(
                Core.Instance.GraphicsDevice,
                InstanceVertexDeclaration,
                2,
                BufferUsage.None);

            // Cloned so that the View, Projection and texture values set per emitter do not change
            // the effect instance the content manager hands out for this asset.
            CPUEffect = Core.Instance.ContentManager.Load<Effect>(@"shaders\particle\CPUEffect").Clone();
        }

        #region IParticleRenderer Members

        /// <summary>
        /// Each resource is disposed only if it is not disposed already, so a second call to
        /// Dispose skips it.
        /// </summary>
        public void Dispose()
        {
            if (!CPUEffect.IsDisposed)
            {
                CPUEffect.Dispose();
            }

            if (!VertexBuffer.IsDisposed)
            {
                VertexBuffer.Dispose();
            }

            if (!IndexBuffer.IsDisposed)
            {
                IndexBuffer.Dispose();
            }

            if (!InstanceVertexBuffer.IsDisposed)
            {
                InstanceVertexBuffer.Dispose();
            }
        }

        public void Dispose(ParticleEmitter emitter)
        {
        }

        /// <summary>
        /// The particle renderer expects an emit to call this when a particle has spawned. (THIS IS NOT CALLED IN THE EMITTER)
        /// </summary>
        /// <param name="emitter"></param>created by emitter.RenderingTag, a possible way for an IParticleRenderer to store the 
        /// data specific to one ParticleEmitter instance
        /// <param name="particle"></param> 
        /// <param name="index"></param> index to spawned particle in the particles array
        public void SpawnedParticle(ParticleEmitter emitter, Particle particle, int index)
        {
        }
        
        private void EnsureRenderingData(ParticleEmitter emitter)
        {
            

            // The tag is created once per emitter, sized to its particle array at that moment.
            // DrawEmitter handles later changes in size.
            if (emitter.RenderingTag == null)
            {
                ParticleCPUData cpudata = new ParticleCPUData(emitter.Particles.Length);
                
                emitter.RenderingTag = cpudata;
            }
        }

        public void DrawEmitter(ParticleEmitter emitter, ICamera3D camera)
        {
            EnsureRenderingData(emitter);
            var cpudata = (ParticleCPUData)emitter.RenderingTag;
            
            // Array.Resize keeps the existing entries up to the new length.
            if (cpudata.Particles.Length != emitter.Particles.Length)
            {
                Array.Resize(ref cpudata.Particles, emitter.Particles.Length);
            }

            // One buffer serves every emitter, so it is replaced with a write-only buffer of the
            // right size whenever the emitter being drawn has a different capacity.
            if (InstanceVertexBuffer.VertexCount != cpudata.Particles.Length)
            {
                InstanceVertexBuffer.Dispose();
                InstanceVertexBuffer = new DynamicVertexBuffer(Core.Instance.GraphicsDevice, InstanceVertexDeclaration, cpudata.Particles.Length, BufferUsage.WriteOnly);
            }

            // A range that does not run forward wraps past the end of the array. With 100 slots,
            // first 90 and last 10, the wrapped branch walks slots 0 to 9 and then 90 to 99. When
            // first equals last, it walks every slot.
            bool oneLoop = true;
            if ((emitter.LastActiveParticle - emitter.FirstActiveParticle) <= 0)
            {
                oneLoop = false;
            }

            // This frame's elapsed time is applied to every particle.
            float s = Core.Instance.GameTime.GetElapsedTotalSeconds();

            int last = emitter.LastActiveParticle;
            int first = emitter.FirstActiveParticle;

            // Contiguous case: SetData copies from array index first into the start of the buffer,
            // so instance 0 is slot first.
            if (oneLoop)
            {
                for (int i = first; i < last; i++)
                {
                    Particle p = emitter.Particles[i];
                    if (p == null)
                    {
                        continue;
                    }

                    bool End;
                    var particleCPU = UpdateParticle(emitter.Properties, p, camera, s, out End);
                    // A particle past its lifetime is removed from the emitter instead of being
                    // written to the instance data.
                    if (End)
                    {
                        emitter.RemoveParticle(i);
                    }
                    else
                    {
                        cpudata.Particles[i] = particleCPU;
                    }
                }

                //Buffer the particle data
                InstanceVertexBuffer.SetData(cpudata.Particles, first, last - first);
            }
            else
            {
                // Head of the wrapped ring: slots 0 to last - 1.
                for (int i = 0; i < last; i++)
                {
                    Particle p = emitter.Particles[i];
                    if (p == null)
                    {
                        continue;
                    }
                    bool End;
                    var particleCPU = UpdateParticle(emitter.Properties, p, camera, s, out End);
                    if (End)
                    {
                        emitter.RemoveParticle(i);
                    }
                    else
                    {
                        cpudata.Particles[i] = particleCPU;
                    }
                }

                // Tail of the wrapped ring: slots first to MaxParticles - 1.
                for (int i = first; i < emitter.MaxParticles; i++)
                {
                    Particle p = emitter.Particles[i];
                    if (p == null)
                    {
                        continue;
                    }
                    bool End;
                    var particleCPU = UpdateParticle(emitter.Properties, p, camera, s, out End);
                    if (End)
                    {
                        emitter.RemoveParticle(i);
                    }
                    else
                    {
                        cpudata.Particles[i] = particleCPU;
                    }
                }

                //Buffer the particle data
                if (last > 0)
                {
                    InstanceVertexBuffer.SetData(cpudata.Particles, 0, last);
                }

                // The tail is skipped when first is already at the end of the array.
                if (first < emitter.MaxParticles)
                {
                    // Stride of one instance record: a 64-byte matrix, 4 bytes of colour and 4 of
                    // size, matching the declaration above.
                    int size = 16 + 16 + 16 + 16 + 4 + 4;
                    // The tail is placed right after the head. With last 10 and first 90 out of
                    // 100, slots 0 to 9 fill bytes 0 to 719, and slots 90 to 99 start at byte 720.
                    InstanceVertexBuffer.SetData(size * last, cpudata.Particles, first, emitter.MaxParticles - first, size);
                }
            }

            // Stream 0 supplies the quad's four vertices, and stream 1 steps through the instance
            // records once per instance.
            Core.Instance.GraphicsDevice.SetVertexBuffers(
                    new VertexBufferBinding[] {
                        new VertexBufferBinding( VertexBuffer, 0, 0 ) ,
                        new VertexBufferBinding( InstanceVertexBuffer, 0, 1 )
                    });

            Core.Instance.GraphicsDevice.Indices = IndexBuffer;

            CPUEffect.Parameters["View"].SetValue(camera.View);
            CPUEffect.Parameters["Projection"].SetValue(camera.Projection);
            // World stays identity because each instance's own matrix carries the particle's
            // translation.
            CPUEffect.Parameters["World"].SetValue(Matrix.Identity);

            CPUEffect.Parameters["diffuseTexture"].SetValue(emitter.Properties.Texture);
            // The emitter's blend and depth states stay set on the device after this call.
            Core.Instance.GraphicsDevice.BlendState = emitter.Properties.BlendState;
            Core.Instance.GraphicsDevice.DepthStencilState = emitter.Properties.DepthStencil;

            for (int i = 0; i < CPUEffect.CurrentTechnique.Passes.Count; i++)
            {
                EffectPass pass = CPUEffect.CurrentTechnique.Passes[i];
                pass.Apply();

                // Draws the four-vertex, two-triangle quad once for each active particle, reading
                // that many records from the start of the instance buffer.
                Core.Instance.GraphicsDevice.DrawInstancedPrimitives(
                    PrimitiveType.TriangleList,
                    0, 0, VertexBuffer.VertexCount,
                    0, 2, emitter.ActiveParticles);
            }
        }

        /// <summary>
        /// Ages the particle, integrates its motion, and builds its instance record. The out flag
        /// reports whether the particle has expired.
        /// </summary>
        public ParticleCPU UpdateParticle(ParticleEmitterProperties prop, Particle p, ICamera3D camera, float s, out bool end)
        {
            p.AliveTime += s;

            // The comparison is strict, so a particle aged exactly MaxTime is still drawn once
            // more.
            if (p.AliveTime > prop.MaxTime)
            {
                end = true;
                return new ParticleCPU();
            }

            end = false;

            //Physics
            Vector3 velocity = p.LinearVelocity - p.LinearVelocity * prop.LinearVelocityLoss * s;
            // The damped velocity gains gravity and then moves the position. With velocity
            // (10,0,0), loss 0.5, s 0.1 and gravity (0,-10,0), velocity becomes (9.5,-1,0) and the
            // position moves by (0.95,-0.1,0).
            velocity += prop.Gravity * s;
            p.LinearVelocity = velocity;
            p.Position += p.LinearVelocity * s;

            ParticleCPU cpu = new ParticleCPU();
            cpu.Transform = Matrix.CreateTranslation(p.Position);
            cpu.Size = p.Size;

            Color color = prop.StartColor;

            color = ColorUtil.Multiply(color, p.Color);
            // Fade-out is tested first, so it takes precedence over fade-in if both windows
            // overlap.
            if (p.AliveTime > prop.StartFadeOutTime)
            {
                float RelAge = p.AliveTime - prop.MaxTime;
                float de = prop.DifferenceFromFadeOutToEnd;
                // The blend factor is age measured back from MaxTime, scaled by the fade span,
                // plus 1. With MaxTime 5, a span of 2 and age 4, m = -1 / 2 + 1 = 0.5.
                float m = (RelAge / de) + 1;
                color = Color.Lerp(color, prop.EndColor, m);
            }
            else if (p.AliveTime < prop.TimeToDefaultColor)
            {
                float t = prop.TimeToDefaultColor - p.AliveTime;
                // This reduces to age divided by TimeToDefaultColor. With TimeToDefaultColor 1 and
                // age 0.25, the colour is 25% of the way from transparent.
                float m = (prop.TimeToDefaultColor - t) / (prop.TimeToDefaultColor);
                color = Color.Lerp(Color.Transparent, color, m);
            }


            cpu.Color = color;

            return cpu;
        }

        public void Update()
        {
        }

        #endregion
    }

    /// <summary>
    /// Per-emitter instance records, indexed like the emitter's particle array.
    /// </summary>
    public class ParticleCPUData
    {
        public ParticleCPU[] Particles;
        public ParticleCPUData(int length)
        {
            Particles = new ParticleCPU[length];
        }
    }
}
