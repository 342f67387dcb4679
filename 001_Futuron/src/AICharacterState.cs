/*
 * Holds an AI character's horizontal acceleration, orientation and movement action settings as
 * plain mutable state.
 */
using Nucleus;
using Microsoft.Xna.Framework;

namespace Futuron
{
    public class AICharacterState
    {

        public Vector2 HorizontalAcceleration
        {
            get;
            set;
        }
        public Quaternion Orientation
        {
            get;
            set;
        }

        public ActionControlSettings MovementState = new ActionControlSettings();

    }
}
