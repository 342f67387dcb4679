/*
 * Defines a game character that loads a skinned model, plays its animation clips, answers mouse
 * clicks and drives its own battle controller. The constructor with a model place builds the
 * settings objects and hooks model loading before it loads content. When the model arrives, the
 * character starts a default clip and attaches a hold control. Each Update hit-tests a mouse press
 * against a sphere around the body, runs the click callbacks and ticks the battle controller. The
 * character type also picks whom it targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nucleus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Skinning;
using Nucleus.Rendering;
using Microsoft.Xna.Framework.Content;
using Futuron.Actor;
using Futuron.Attribute;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Futuron.Quest.History;
using Futuron.Attribute.SpecialForce;
using Futuron.Battle;

namespace Futuron
{
    public class Character : ActorControl, IBattleInActor, IItemsInActor, IAttributeInActor, IPerson
    {
        public CharacterActorEnum CharacterActor { get; set; }
        private CharacterTypeEnum characterType;
        public CharacterTypeEnum CharacterType
        {
            get
            {
                return characterType;
            }
            set
            {
                // Setting the type also resets the target type: enemies target players, players
                // target enemies, and every other type targets nothing. An explicit
                // CharacterTargetType must therefore be set after CharacterType, or it is
                // overwritten.
                characterType = value;
                switch (value)
                {
                    case CharacterTypeEnum.None:
                        CharacterTargetType = CharacterTypeEnum.None;
                        break;
                    case CharacterTypeEnum.Automatic:
                        CharacterTargetType = CharacterTypeEnum.None;
                        break;
                    case CharacterTypeEnum.Npc:
                        CharacterTargetType = CharacterTypeEnum.None;
                        break;
                    case CharacterTypeEnum.Enemy:
                        CharacterTargetType = CharacterTypeEnum.Player;
                        break;
                    case CharacterTypeEnum.Player:
                        CharacterTargetType = CharacterTypeEnum.Enemy;
                        break;
                }
            }
        }
        public SkinnedConfig SkinnedConfig { get; set; }
        public CharacterHold Holding { get; set; }
        public Dictionary<BoneName, int> BoneIndices { get; set; }
        private CharacterTypeEnum characterTargetType;
        public string FacePlace { get; set; }
        public CharacterTypeEnum CharacterTargetType
        {
            get
            {
                // A stored target of Automatic is resolved on each read from the current type. The
                // type setter never stores Automatic, so this branch applies only after Automatic
                // is assigned to CharacterTargetType directly.
                if (characterTargetType == CharacterTypeEnum.Automatic)
                {
                    switch (CharacterType)
                    {
                        case CharacterTypeEnum.Enemy:
                            return CharacterTypeEnum.Player;
                        case CharacterTypeEnum.Player:
                            return CharacterTypeEnum.Enemy;
                        default:
                            return CharacterTypeEnum.None;
                    }
                }
                return characterTargetType;
            }
            set
            {
                characterTargetType = value;
            }
        }
        public BoundingSphere Bounds
        {
            get
            {
                // Centres the sphere half the height above Position. For example, a Position.Y of
                // 0 and a Height of 180 give a centre Y of 90 with radius BoundsRadius.
                Vector3 position = base.Position;
                position.Y = position.Y + Height / 2;
                return new BoundingSphere(position, BoundsRadius);
            }
        }
        public float BoundsRadius { get; set; }
        public float CameraTargetHeight { get; set; }
        public float DefaultDistanceFromPlayer { get; set; }
        public int LeftFootIndex { get; set; }
        public int RightFootIndex { get; set; }
        public float Height { get; set; }
        public float CollisionRadius { get; set; }
        public float AirMoveSpeed { get; set; }
        public float MoveSpeed { get; set; }
        public bool IsDead { get; set; }

        public Vector3 Picture_CamPosition
        {
            get
            {
                // The camera sits at three quarters of the height and a third of the height in
                // front. For example, a Height of 120 gives (0, 90, 40), looking level at the
                // matching target (0, 90, 0).
                return new Vector3(0, Height / 2 + Height / 4, Height / 3);
            }
        }

        public Vector3 Picture_CamTarget
        {
            get
            {
                return new Vector3(0, Height / 2 + Height / 4, 0);
            }
        }

        public Character()
        {
            // EquipamentSettings must exist first because AttributeSettings is built on it.
            EquipamentSettings = new EquipamentSettings();
            Attributes = new AttributeSettings(EquipamentSettings);
            ForceSettings = new ForceSettings();
            ActorBattle = new ActorBattleControler(this);
            MoveSpeed = 800;
            AirMoveSpeed = 200;
            Items = new ItemCollection();
            OnDemandSize = 100f;
        }

        public Character(string name, Vector3 scale, string modelPlace, CharacterTypeEnum characterType, bool loadOnDemand) : this()
        {
            Name = name;
            base.Scale = scale;
            // The handler is attached before the model place is set and LoadContent runs, so it is
            // already in place when the model finishes loading.
            base.OnModelLoaded += Character_OnModelLoaded;
            base.LoadOnDemand = loadOnDemand;
            base.ModelPlace = modelPlace;
            this.SkinnedConfig = new SkinnedConfig();
            this.CharacterType = characterType;
            // Runs last, after name, scale, model place and type are all set.
            this.LoadContent();
        }

        public Character(string name, Vector3 scale, string modelPlace, CharacterTypeEnum characterType) : this(name, scale, modelPlace, characterType, true) { }

        void Character_OnModelLoaded()
        {
            if (base.NucleusModel.AnimationClips != null)
            {
                // Starts on the second clip, or on the first when the model has only one. With
                // three clips the index is Min(2, 1) = 1; with one clip it is Min(0, 1) = 0.
                this.StartDefaultPlayer(base.NucleusModel.AnimationClips.Values.ElementAt(Math.Min(base.NucleusModel.AnimationClips.Values.Count - 1, 1)));
                this.DefaultPlayer.CrossfadeTime = 100;
                this.DefaultPlayer.Playing = true;
                this.Holding = AddControl<CharacterHold>(new CharacterHold(this));
            }
        }

        public virtual SkinnedAnimationClip ChangeAnimation(AnimationTypeEnum animation, out float speed)
        {
            return ChangeAnimation(animation, false, out speed);
        }

        /// <summary>
        /// Looks up the clip index and playback speed for the animation type in SkinnedConfig. The
        /// index is clamped to the last clip; for example, an index of 5 on a model with 3 clips
        /// plays clip 2. Direction is set on the default player, the clip is crossfaded in, and
        /// then the speed is applied. If there is no model or no clips, it returns null with a
        /// speed of 1 and leaves the player untouched.
        /// </summary>
        public virtual SkinnedAnimationClip ChangeAnimation(AnimationTypeEnum animation, bool backwards, out float speed)
        {
            if (base.NucleusModel == null)
            {
                speed = 1;
                return null;
            }
            if (base.NucleusModel.AnimationClips == null)
            {
                speed = 1;
                return null;
            }

            int maxAnim = base.NucleusModel.AnimationClips.Count - 1;

            speed = 0;
            int index = 0;

            this.SkinnedConfig.GetConfig(animation, out index, out speed);

            SkinnedAnimationClip clip = base.NucleusModel.AnimationClips.Values.ElementAt(Math.Min(maxAnim, index));

            base.DefaultPlayer.Backwards = backwards;
            base.DefaultPlayer.Crossfade(clip);
            this.DefaultPlayer.Speed = speed;
            return clip;
        }

        public virtual SkinnedAnimationClip ChangeAnimation(AnimationTypeEnum animation)
        {
            float speed = 0f;
            return ChangeAnimation(animation, false, out speed);
        }

        public virtual SkinnedAnimationClip ChangeAnimation(AnimationTypeEnum animation, bool backward)
        {
            float speed = 0f;
            return ChangeAnimation(animation, backward, out speed);
        }

        public IAttributeSettings Attributes { get; set; }

        public Futuron.Attribute.SpecialForce.IForceSettings ForceSettings{get;set;}

        public IEquipamentSettings EquipamentSettings { get; set; }

        /// <summary>
        /// Callbacks run by Click, each receiving this character.
        /// </summary>
        public List<Action<Character>> OnClick = new List<Action<Character>>();

        public override void Update()
        {
            // A left-button press casts a ray from the mouse position using an identity world
            // matrix. If the ray hits Bounds, the click callbacks run.
            if (Core.Instance.InputManager.IsMouseButtonPress(MouseHandlerButton.LeftButton))
            {
                Ray ray = Core.Instance.InputManager.MousePosition.GetRay(Matrix.Identity);
                bool result = ray.Intersects(Bounds) != null;
                if (result)
                {
                    Click();
                }
            }
            this.ActorBattle.Update(Core.Instance.GameTime);
            base.Update();
        }

        public ActorBattleControler ActorBattle { get; set; }

        public string Name { get; set; }

        public void Click()
        {
            // Runs the callbacks from last to first, so a callback that removes itself from
            // OnClick does not cause the next one to be skipped.
            for (int i = OnClick.Count - 1; i >= 0; i--)
            {
                Action<Character> action = OnClick[i];
                action.Invoke(this);
            }
        }

        public void Click(bool forceDoubleTap)
        {
            // Pushes a synthetic double-tap gesture into the input manager before the callbacks
            // run. Anything that reads this frame's gestures then sees a double tap.
            if (forceDoubleTap)
            {
                GestureSample doubleTapGesture = new GestureSample(GestureType.DoubleTap, new TimeSpan(1), Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero);
                Core.Instance.InputManager.Gestures.Add(doubleTapGesture);
            }
            this.Click();
        }


        public ItemCollection Items { get; set; }
    }
}
