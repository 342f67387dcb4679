using Microsoft.Xna.Framework;

namespace Nucleus
{
    public class PhysicsProperties2D 
    {
        /// <summary>
        ///  Nucleus gravity direction.
        /// </summary>
        public Vector2 Gravity { get; set; }

        /// <summary>
        /// OffsetSize starts at 2 and has no other use in this class.
        /// </summary>
        public int OffsetSize = 2;
    }
}
