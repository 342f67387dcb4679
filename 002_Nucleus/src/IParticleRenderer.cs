/*
 * Contract for a particle renderer that is updated each frame and told of every spawned particle
 * with its index. It draws an emitter for a given camera and releases resources per emitter, or
 * all of them through IDisposable.
 */
using System;

namespace Nucleus
{
    public interface IParticleRenderer : INUpdateable, IDisposable
    {
        void SpawnedParticle(ParticleEmitter emitter, Particle particle, int index);
        void DrawEmitter(ParticleEmitter emitter, ICamera3D camera);
        void Dispose(ParticleEmitter emitter);
    }
}
