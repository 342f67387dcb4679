using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Generic Interface for an Object that alows simulated clicks of the mouse.
    /// </summary>
    public interface IPickingManager
    {
        /// <summary>
        /// Results in an IPicked Object at a specified position.
        /// </summary>
        /// <param name="X">X</param>
        /// <param name="Y">Y</param>
        /// <param name="axis">Resulting axis position</param>
        /// <returns></returns>
        IPicked Pick(int X, int Y, out Vector3 axis);
    }
}
