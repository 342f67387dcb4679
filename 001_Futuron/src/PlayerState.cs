/*
 * Holds a character's current movement values: rotation, horizontal acceleration, walking speed, a
 * backward flag and action settings.
 */
#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace Futuron
{
    /// <summary>
    /// Provides simple access to Character states easily.
    /// </summary>
    public class PlayerState
    {
        public float HorizontalRotation { get; set; }
        public Vector2 HorizontalAcceleration { get; set; }
        public float WalkingSpeed { get; set; }
        public bool Backward { get; set; }

        /// <summary>
        /// Created with the object, so MovementState is not null on a new instance.
        /// </summary>
        public ActionControlSettings MovementState = new ActionControlSettings();
    }
}
