/*
 * Contract for an area that returns a particle spawn position relative to the center position it
 * is given.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public interface ISpawnArea
    {
        Vector3 GetParticlePosition(Vector3 centerPosition);
    }
}
