/*
 * Third-person camera that follows the current player's character with clip planes of 10 to 3000,
 * and re-reads Player.Current.Character after each enabled update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Futuron
{
    public class PlayerCamera : ThirdPersonCamera
    {
        /// <summary>
        /// Player.Current must already be set when this camera is constructed.
        /// </summary>
        public PlayerCamera()
            : base(Player.Current.Character)
        {
            FarPlane = 3000;
            NearPlane = 10f;
        }
        public override void Update()
        {
            if (this.Enabled)
            {
                base.Update();
                FollowObject = Player.Current.Character;
            }
        }
    }
}
