/*
 * 2D camera control exposing read-only World and InverseWorld matrices.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public interface ICamera2D : IControl, INDisposable
    {
        Matrix World { get; }
        Matrix InverseWorld { get; }
    }
}
