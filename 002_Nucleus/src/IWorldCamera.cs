/*
 * Contract for a camera that exposes its world transform as a read-only Matrix.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public interface IWorldCamera
    {
        Matrix WorldMatrix { get; }
    }
}
