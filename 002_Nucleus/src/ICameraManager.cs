/*
 * Engine manager holding the current 3D camera and 2D camera.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public interface ICameraManager : IEngineManager
    {
        ICamera3D Camera3D { get; set; }
        ICamera2D Camera2D { get; set; }
    }
}
