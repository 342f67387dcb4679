/*
 * Wraps a Character in a control that drives it with an AI manager, shows a health bar over
 * enemies and tracks it as a navigation point. Each Update moves a living character to the
 * position the AI returns and picks its animation from the AI's movement state. A dead character
 * plays its death animation and is torn down once it leaves the player's camera view. The
 * personage registers itself under its character ID with the dialogue manager. Dispose removes
 * that entry, the character's info entry and the AI manager only when this instance made that
 * registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.Physics3D;

namespace Futuron
{
    public class Personage : BaseControl, IDisposable
    {
        private BloodBar bloodBar;
        /// <summary>
        /// This is true only when this instance added the dialogue entry. A second personage with
        /// an ID that is already registered leaves the first one's entry alone when it is disposed.
        /// </summary>
        protected bool isRegistered = false;

        public Character Character { get; set; }

        /// <summary>
        /// Runs the setup on this personage and returns it, so a setting can follow its creation.
        /// </summary>
        public Personage With(Action<Personage> setup)
        {
            setup(this);
            return this;
        }

        public AICharacterManager AIManager { get; set; }

        public NavstarPoint Point { get; protected set; }

        /// <summary>
        /// Builds the character from the actor value and then runs the Character constructor below.
        /// </summary>
        public Personage(CharacterActorEnum actor) : this(CharacterManager.MakeCharacters(actor))
        {

        }

        /// <summary>
        /// The steps run in this order: register for dialogue, add the character as a child, create
        /// an AI manager with a frustum distance of 200, add the health bar, add a navigation point
        /// and copy the ID.
        /// </summary>
        public Personage(Character actor)
        {
            this.Character = actor;

            if (!Quest.History.DialogueManager.Singleton.Instances.ContainsKey(this.Character.ID))
            {
                Quest.History.DialogueManager.Singleton.Instances.Add(this.Character.ID, this);
                this.isRegistered = true;
            }

            this.AddControl(this.Character);
            this.AIManager = new AICharacterManager(this.Character, 200);
            this.bloodBar = this.AddControl(new BloodBar(this.Character));
            // The point's type is set from CharacterType here only. The constructors that change
            // CharacterType afterwards leave it as it was computed at this point.
            Point = new NavstarPoint(this.Character.CharacterType == CharacterTypeEnum.Enemy ? NavstarPointType.Enemy : NavstarPointType.Friendly, false);
            Navstar.Points.Add(Point);
            this.id = this.Character.ID;
        }

        /// <summary>
        /// Only the child control and the physics sphere's position change. The AI manager built
        /// for the earlier character is kept.
        /// </summary>
        public void Change(Character character)
        {
            RemoveControl(this.Character);
            this.AddControl(character);
            this.Character = character;
            this.AIManager.CharacterPhysics.Sphere.Position = character.Position;
        }

        public Personage(CharacterActorEnum actor, CharacterTypeEnum type, Vector3 position, float frustumDistance) :
            this(actor)
        {
            // The chained constructor has already built an AI manager for the old position, so it
            // is disposed and a new one is made after the position and type are set.
            this.AIManager.Dispose();
            this.Character.Position = position;
            this.Character.CharacterType = type;
            this.AIManager = new AICharacterManager(this.Character, frustumDistance);
        }

        /// <summary>
        /// Works like the constructor above, but passes an explicit ID to MakeCharacters.
        /// </summary>
        public Personage(string id, CharacterActorEnum actor, CharacterTypeEnum type, Vector3 position, float frustumDistance) :
            this(CharacterManager.MakeCharacters(actor, id))
        {
            this.AIManager.Dispose();
            this.Character.Position = position;
            this.Character.CharacterType = type;
            this.AIManager = new AICharacterManager(this.Character, frustumDistance);
        }

        public override void Update()
        {
            base.Update();
            // This is checked again every frame, so the bar appears or hides as soon as
            // CharacterType changes to or from Enemy.
            this.bloodBar.Enabled = this.bloodBar.Visible = this.Character.CharacterType == CharacterTypeEnum.Enemy;
            if (this.Character.IsDead)
            {
                if (this.Character.DefaultPlayer != null)
                {
                    this.Character.DefaultPlayer.Loop = false;
                    this.Character.ChangeAnimation(AnimationTypeEnum.BackDie);
                }

                // A dead character stays in place, playing its non-looping death animation, until
                // it is out of the player's camera frustum.
                if (!Player.Current.Camera.Frustum.Intersects(this.Character.Bounds))
                {
                    CharacterManager.Infos.Remove(this.Character.ID);
                    // Teardown needs a parent. Without one, the dead personage stays and only its
                    // info entry is removed.
                    if (ParentControl != null)
                    {
                        this.Character.Enabled = this.Character.Visible = false;
                        ParentControl.RemoveControl(this);
                        this.Character.Dispose();
                        Dispose();
                        Navstar.Points.Remove(Point);
                    }
                }
            }
            else
            {
                // The AI manager works out the new position, and the navigation point follows it
                // after the animation is chosen.
                this.Character.Position = this.AIManager.Update();
                CheckStates();
                Point.Position = this.Character.Position;
            }
        }

        /// <summary>
        /// Animations change only when the character's battle action has concluded. The checks go
        /// in priority order Run, then Idle, then Attack. For example, a collection holding {Run,
        /// Attack} plays Run and starts no attack.
        /// </summary>
        private void CheckStates()
        {
            ActionControlSettings states = AIManager.CharacterBrain.CharacterState.MovementState;
            if (this.Character.ActorBattle.IsConcluded)
            {
                if (states.ActionCollection.Contains(ActionControlEnum.Run))
                {
                    this.Character.ChangeAnimation(AnimationTypeEnum.Run);
                }
                else if (states.ActionCollection.Count == 0 || states.ActionCollection.Contains(ActionControlEnum.None))
                {
                    this.Character.ChangeAnimation(AnimationTypeEnum.Idle);
                }
                else if (states.ActionCollection.Contains(ActionControlEnum.Attack))
                {
                    if (this.Character.DefaultPlayer != null)
                    {
                        this.Character.ChangeAnimation(AnimationTypeEnum.Attack1);
                        // The attack is timed from the current clip's duration and the player's
                        // speed, read just after the animation switches to Attack1.
                        this.Character.ActorBattle.Atk(ActionControlEnum.Attack,
                            this.Character.DefaultPlayer.CurrentAnimationClip
                                .Duration,
                            this.Character.DefaultPlayer.Speed, Color.Red);
                    }
                }
            }
        }

        public void Dispose()
        {
            if (isRegistered)
            {
                Quest.History.DialogueManager.Singleton.Instances.Remove(this.Character.ID);
                if (CharacterManager.Infos.ContainsKey(this.Character.ID))
                {
                    CharacterManager.Infos.Remove(this.Character.ID);
                }

                this.AIManager.Dispose();
            }
        }
    }
}
