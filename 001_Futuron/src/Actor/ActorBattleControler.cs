/*
 * Times a character's attack so that its effect lands once the animation has played. Atk arms the
 * controller with an action, a clip duration and a playback speed. While an attack is pending,
 * further Atk calls are ignored. Each frame, Update adds elapsed milliseconds. Once the total
 * passes duration divided by speed, AtkEffect passes the action to BattleManager.Singleton.Attack
 * and marks the controller concluded. IsConcluded starts true, so the first Atk is accepted.
 */
using Microsoft.Xna.Framework;
using Futuron.Battle;
using Nucleus;

namespace Futuron.Actor
{
    public class ActorBattleControler
    {
        float duration;
        float currentTime;
        public bool IsConcluded { get; set; }
        ActionControlEnum action;
        public Color ColorDamage { get; set; }
        Character actor;
        public float speed;
        public ActorBattleControler(Character actor)
        {
            this.actor = actor;
            this.IsConcluded = true;
            this.action = ActionControlEnum.None;
            this.currentTime = 0;
            this.duration = 0;
        }

        /// <summary>
        /// Only takes effect when no attack is pending; a second press during an attack is dropped
        /// rather than queued.
        /// </summary>
        public void Atk(ActionControlEnum action, float duration, float speed, Color colorDamage)
        {
            if (IsConcluded)
            {
                this.action = action;
                this.duration = duration;
                this.IsConcluded = false;
                currentTime = 0;
                ColorDamage = colorDamage;
                this.speed = speed;
            }
        }

        public void Update(GameTime gameTime)
        {
            if (!IsConcluded)
            {
                // The check runs before the time is added, so the effect fires on the first frame
                // after the threshold is passed. For example, duration 1000 and speed 2 give 500;
                // with 16 ms frames, currentTime is 512 after 32 frames and the effect fires on
                // the next one.
                if (currentTime > duration / speed)
                {
                    AtkEffect();
                }
                // Elapsed time comes from Core.Instance.GameTime, not from the gameTime argument.
                currentTime += (float)Core.Instance.GameTime.ElapsedGameTime.TotalMilliseconds;


            }
        }

        /// <summary>
        /// Any other action, such as None, makes no attack call but still clears the action and
        /// concludes the controller.
        /// </summary>
        public void AtkEffect()
        {


            if (action == ActionControlEnum.Attack)
            {
                BattleManager.Singleton.Attack(actor, ActionControlEnum.Attack, this.actor.CharacterTargetType, this.ColorDamage);
            }
            if (action == ActionControlEnum.Special1)
            {
                BattleManager.Singleton.Attack(actor, ActionControlEnum.Special1, this.actor.CharacterTargetType, this.ColorDamage);
            }
            if (action == ActionControlEnum.Special2)
            {
                BattleManager.Singleton.Attack(actor, ActionControlEnum.Special2, this.actor.CharacterTargetType, this.ColorDamage);
            }
            action = ActionControlEnum.None;
            this.IsConcluded = true;


        }
    }

}
