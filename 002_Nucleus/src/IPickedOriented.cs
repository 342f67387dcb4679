using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Interface for an Object with a position, rotation and scale that alows the Manipulator to change the Object.
    /// </summary>
    public interface IPickedOriented : IPicked
    {
        /// <summary>
        /// Exposed alongside the Vector3 Rotation below, so rotation can be read or set in either
        /// form.
        /// </summary>
        Quaternion Orientation { get; set; }

        /// <summary>
        /// indicates the Scale of this Object for manipulation.
        /// </summary>
        Vector3 Scale { get; set; }

        /// <summary>
        /// Indicates the Rotation of this Object for manipulation.
        /// </summary>
        Vector3 Rotation { get; set; }
    }
}
