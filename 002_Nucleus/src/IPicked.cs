using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Interface for an Object with a position that alows the Manipulator to change the Object.
    /// </summary>
    public interface IPicked
    {
        /// <summary>
        /// Untyped slot; nothing here limits what object the picking code stores in it.
        /// </summary>
        object PickingTag { get; set; }

        /// <summary>
        /// Indicates the Position of this Object for manipulation.
        /// </summary>
        Vector3 Position { get; set; }
    }
}
