/*
 * Draws a particle emitter as camera-facing textured quads. DrawEmitter attaches a
 * ParticleBasicData to the emitter's RenderingTag on first use and rebuilds it when the emitter's
 * capacity changes. It then advances each live particle through UpdateParticle, writes four
 * vertices per slot into the CPU array, uploads the touched range to the vertex buffer and draws
 * the whole buffer with one BasicEffect. Particles that UpdateParticle reports as expired are
 * removed from the emitter and their quad is cleared. Dispose(emitter) frees one emitter's
 * buffers, and Dispose() frees the shared effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Nucleus
{
    public class ParticleRendererBasic : IParticleRenderer, INUpdateable, IDisposable
    {
        /// <summary>
        /// One effect is shared by every emitter drawn with this renderer, and DrawEmitter resets
        /// its matrices, texture and flags on each call.
        /// </summary>
        public BasicEffect Effect;
        public ParticleRendererBasic()
        {
            var one = new VertexPositionTexture(new Vector3(1, -1, 0), new Vector2(1, 1));
            var two = new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 1));
            var three = new VertexPositionTexture(new Vector3(-1, 1, 0), new Vector2(0, 0));
            var four = new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 0));

            // Core.Instance.GraphicsDevice must already exist when the renderer is constructed.
            Effect = new BasicEffect(Core.Instance.GraphicsDevice);
        }

        public void Dispose()
        {
            if (!Effect.IsDisposed)
                Effect.Dispose();
        }
        public void Dispose(ParticleEmitter emitter)
        {
            // A RenderingTag of another type throws on this cast, and a null tag makes the call do
            // nothing.
            var mesh = ((ParticleBasicData)emitter.RenderingTag);
            if (mesh != null)
            {
                if (!mesh.IndexBuffer.IsDisposed)
                    mesh.IndexBuffer.Dispose();
                mesh.Particles = null;
                if (!mesh.VertexBuffer.IsDisposed)
                    mesh.VertexBuffer.Dispose();
            }
        }
        /// <summary>
        /// Nothing is done at spawn time because the particle's vertices are written on the next
        /// DrawEmitter.
        /// </summary>
        public void SpawnedParticle(ParticleEmitter emitter, Particle particle, int index)
        {
        }
       
        void EnsureRenderingData(ParticleEmitter emitter)
        {
            if (emitter.RenderingTag == null)
            {
                // The data is sized from the emitter's current slot count, and DrawEmitter
                // replaces it when that count changes.
                var pd = new ParticleBasicData(emitter.Particles.Length);
                emitter.RenderingTag = pd;
            }
        }
        public void DrawEmitter(ParticleEmitter emitter, ICamera3D camera)
        {
            EnsureRenderingData(emitter);
            var dt = (ParticleBasicData)emitter.RenderingTag;
            // Update buffers
            if (dt.Particles.Length != emitter.Particles.Length * 4)
            {
                // The CPU copy and the buffers hold four vertices per particle slot and follow the
                // emitter's capacity; every live particle is written again below.
                Dispose(emitter);
                emitter.RenderingTag = dt = new ParticleBasicData(emitter.Particles.Length);
            }

            // If Last is greater than First, the live slots form one run First..Last-1. Otherwise
            // they are handled as two runs, 0..Last-1 and First..MaxParticles-1.
            bool singleUpdate = true;
            if (emitter.LastActiveParticle - emitter.FirstActiveParticle <= 0)
                singleUpdate = false;

            // The simulation advances inside drawing, so calling DrawEmitter twice in one frame
            // moves the particles twice.
            var deltaTime = Core.Instance.GameTime.GetElapsedTotalSeconds();
            // This holds the exclusive end slot index, not a count of live particles. For example,
            // with First 3 and Last 7, slots 3 to 6 are processed.
            var NumParticles = emitter.LastActiveParticle;
            var firstNumParticle = emitter.FirstActiveParticle;
            // The vertex stride turns element offsets into the byte offsets that SetData expects.
            var stride = VertexPositionColorTexture.VertexDeclaration.VertexStride;
            // Each quad faces the camera about its own particle: its corners run along the
            // camera's right and up axes.
            Matrix billboard = Matrix.Invert(camera.View);
            // Clearing the translation leaves only the camera rotation, so the corners are pure
            // offsets that get added to each particle position.
            billboard.Translation = Vector3.Zero;
            Vector3 corner0 = Vector3.Transform(new Vector3(1, -1, 0), billboard);
            Vector3 corner1 = Vector3.Transform(new Vector3(-1, -1, 0), billboard);
            Vector3 corner2 = Vector3.Transform(new Vector3(-1, 1, 0), billboard);
            Vector3 corner3 = Vector3.Transform(new Vector3(1, 1, 0), billboard);

            if (singleUpdate == true)
            {

                // Copy data to buffer
                for (ushort i = (ushort)(firstNumParticle); i < NumParticles; i++)
                {
                    // In the single-run case with First 3 and Last 7, the upload after this loop
                    // starts at byte stride*12 and copies elements 12 to 27, which is 16 vertices.
                    var particle = emitter.Particles[i];
                    if (particle != null)
                    { 
                        Vector3 position;
                        Color endColor;
                        // UpdateParticle changes the particle's age, velocity and position in
                        // place, and returns true once the particle has outlived MaxTime.
                        if (UpdateParticle(emitter.Properties, particle, camera, deltaTime, out position, out endColor))
                            RemoveParticle(emitter, dt, i);
                        else
                        {
                            // Slot i owns vertices i*4 to i*4+3, and each corner keeps a fixed
                            // texture coordinate so the texture stays upright on screen.
                            dt.Particles[i * 4 + 0] = new VertexPositionColorTexture(corner0 + position, endColor, new Vector2(1, 1));
                            dt.Particles[i * 4 + 1] = new VertexPositionColorTexture(corner1 + position, endColor, new Vector2(0, 1));
                            dt.Particles[i * 4 + 2] = new VertexPositionColorTexture(corner2 + position, endColor, new Vector2(0, 0));
                            dt.Particles[i * 4 + 3] = new VertexPositionColorTexture(corner3 + position, endColor, new Vector2(1, 0));
                        }
                    }
                }
                // Update buffer
                dt.VertexBuffer.SetData(stride * firstNumParticle * 4, dt.Particles, firstNumParticle * 4, (NumParticles - firstNumParticle) * 4, stride);
            }
            else
            {

                // Copy data to buffer
                for (int i = 0; i < NumParticles; i++)
                {
                    // This is the head run of the wrapped case. For example, with MaxParticles 10,
                    // First 8 and Last 2, this loop covers slots 0 and 1.
                    var particle = emitter.Particles[i];
                    if (particle != null)
                    { 
                        Vector3 position;
                        Color endColor;
                        if (UpdateParticle(emitter.Properties, particle, camera, deltaTime, out position, out endColor))
                            RemoveParticle(emitter, dt, i);
                        else
                        {
                            dt.Particles[i * 4 + 0] = new VertexPositionColorTexture(corner0 + position, endColor, new Vector2(1, 1));
                            dt.Particles[i * 4 + 1] = new VertexPositionColorTexture(corner1 + position, endColor, new Vector2(0, 1));
                            dt.Particles[i * 4 + 2] = new VertexPositionColorTexture(corner2 + position, endColor, new Vector2(0, 0));
                            dt.Particles[i * 4 + 3] = new VertexPositionColorTexture(corner3 + position, endColor, new Vector2(1, 0));
                        }
                    }
                }
                for (int i = firstNumParticle; i < emitter.MaxParticles; i++)
                {
                    // This is the tail run. With the same numbers it covers slots 8 and 9, so the
                    // two runs together cover all four live slots.
                    var particle = emitter.Particles[i];
                    if (particle != null)
                    { 
                        Vector3 position;
                        Color endColor;
                        if (UpdateParticle(emitter.Properties, particle, camera, deltaTime, out position, out endColor))
                            RemoveParticle(emitter, dt, i);
                        else
                        {
                            dt.Particles[i * 4 + 0] = new VertexPositionColorTexture(corner0 + position, endColor, new Vector2(1, 1));
                            dt.Particles[i * 4 + 1] = new VertexPositionColorTexture(corner1 + position, endColor, new Vector2(0, 1));
                            dt.Particles[i * 4 + 2] = new VertexPositionColorTexture(corner2 + position, endColor, new Vector2(0, 0));
                            dt.Particles[i * 4 + 3] = new VertexPositionColorTexture(corner3 + position, endColor, new Vector2(1, 0));
                        }
                    }
                }

                // Update buffer
                if (NumParticles > 0)
                {
                    // This overload writes from the start of the buffer, so head vertex 0 lands at
                    // byte 0.
                    dt.VertexBuffer.SetData(dt.Particles, 0, NumParticles * 4);
                }
                if (firstNumParticle < emitter.MaxParticles)
                {
                    // The tail is written at its slot position, stride * First * 4.
                    dt.VertexBuffer.SetData(
                        stride * firstNumParticle * 4,
                        dt.Particles, firstNumParticle * 4, (emitter.MaxParticles - firstNumParticle) * 4, stride);
                }
            }
            // Render
            Core.Instance.GraphicsDevice.SetVertexBuffer(dt.VertexBuffer);
            Core.Instance.GraphicsDevice.Indices = dt.IndexBuffer;
            Core.Instance.GraphicsDevice.BlendState = emitter.Properties.BlendState;
            // Culling is turned off so a quad is drawn whatever its winding turns out to be after
            // billboarding.
            Core.Instance.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            Core.Instance.GraphicsDevice.DepthStencilState = emitter.Properties.DepthStencil;

            Effect.View = camera.View;
            Effect.Projection = camera.Projection;
            // The quads are already billboarded and placed in world space.
            Effect.World = Matrix.Identity;
            Effect.VertexColorEnabled = true;
            Effect.Texture = emitter.Properties.Texture;
            // Without a texture, the quads draw only their vertex colors.
            Effect.TextureEnabled = emitter.Properties.Texture != null;
            // A white diffuse color leaves the vertex colors unchanged when the effect multiplies
            // the two.
            Effect.DiffuseColor = Vector3.One;

            for (int i = 0; i < Effect.CurrentTechnique.Passes.Count; i++)
            {
                EffectPass pass = Effect.CurrentTechnique.Passes[i];
                pass.Apply();
                // Every slot in the buffer is drawn, including empty ones. Cleared quads have four
                // identical zero vertices, so they cover no pixels.
                Core.Instance.GraphicsDevice.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList, 0, 0, dt.VertexBuffer.VertexCount, 0, dt.IndexBuffer.IndexCount / 3);
            }

        }


        /// <summary>
        /// Takes the particle out of its emitter and empties its quad, as the whole buffer is
        /// drawn and the dead particle's last vertices would stay on screen.
        /// </summary>
        private static void RemoveParticle(ParticleEmitter emitter, ParticleBasicData data, int index)
        {
            emitter.RemoveParticle(index);
            // Slot 5, for example, clears vertices 20 to 23. The upload that follows in the same
            // DrawEmitter call sends the empty quad to the GPU.
            Array.Clear(data.Particles, index * 4, 4);
        }

        /// <summary>
        /// Updates the particles and returns the position and color.
        /// Return true if the the particle should be excluded from the emitter.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="camera"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public bool UpdateParticle(ParticleEmitterProperties prop, Particle p, ICamera3D camera, float s, out Vector3 position, out Color endColor)
        {
            // A particle expires only once its age is strictly greater than MaxTime.
            p.AliveTime += s;
            // Dead?
            if (p.AliveTime > prop.MaxTime)
            {
                position = default(Vector3);
                endColor = Color.Transparent;
                return true;
            }
            // The loss is a fraction of the velocity per second, scaled by the frame time.
            var linearVelocity = p.LinearVelocity - p.LinearVelocity * prop.LinearVelocityLoss * s;
            // For example, a velocity of 10 with loss 0.5 and s 0.1 becomes 9.5 before gravity
            // times s is added. The position then moves using this updated velocity.
            linearVelocity += prop.Gravity * s;
            p.LinearVelocity = linearVelocity;
            p.Position += p.LinearVelocity * s;

            Color e = prop.StartColor;
            // The base color is the emitter's start color tinted by the particle's own color.
            e = ColorUtil.Multiply(e, p.Color);
            if (p.AliveTime > prop.StartFadeOutTime)
            {
                // Because the particle is still alive, this difference is zero or negative. For
                // example, MaxTime 5, age 4.5 and a difference of 2 give -0.25, and adding 1 gives
                // a 0.75 blend toward EndColor.
                var currentFadeDiff = (p.AliveTime - prop.MaxTime);
                var diff = prop.DifferenceFromFadeOutToEnd;
                var currentPercentual = currentFadeDiff / diff;
                var fadetime = currentPercentual + 1;
                e = Color.Lerp(e, prop.EndColor, fadetime);
            }
            else if (p.AliveTime < prop.TimeToDefaultColor)
            {
                // This reduces to age divided by TimeToDefaultColor. For example, with a time of 1
                // and an age of 0.25, the particle fades in at 0.25 of its color.
                var to = prop.TimeToDefaultColor - p.AliveTime;
                var perc = (prop.TimeToDefaultColor - to) / prop.TimeToDefaultColor;
                e = Color.Lerp(Color.Transparent, e, perc);
            }
            position = p.Position;
            endColor = e;
            return false;
        }

        /// <summary>
        /// Nothing happens here because particles are advanced inside DrawEmitter.
        /// </summary>
        public void Update()
        {
        }
    }
}
