/*
 * Player is the single controlled actor, reached through Player.Current. Start replaces the
 * scene's player, and the constructor builds the thumbsticks, character, camera, input, physics
 * and an NTimer. Each Update moves the camera and reads input, unless an attack is still pending
 * or a cutscene runs. It then takes the position from physics, chooses an attack or a movement
 * animation and copies the position to the character. Finally it sets Fighting from the number of
 * enemies that reported seeing the player, using a 5-second timer to end battle mode. Change swaps
 * which character is controlled.
 */
using Microsoft.Xna.Framework;
using Futuron.Quest;
using System.Xml.Serialization;

using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Futuron.Battle;
using Nucleus.UI;
using Nucleus.Skinning;
using Nucleus.UI.Controls;
using Nucleus;
using Nucleus.Rendering;
using Nucleus.Physics3D;

namespace Futuron
{
    public class Player : BaseControl, IQuestInActor, IActorPersonMap
    {
        #region Objetos do Player
        //1º
        public PlayerPhysics Physics;
        //2º
        public IPlayerInput Input { get; set; }
        //3º
        public PlayerCamera Camera { get; set; }
        //Variaveis do player
        public Vector3 Position { get; set; }
        //Acesso ao componente de animacao e mesh
        public Character Character { get; set; }

        /// <summary>
        /// While true, input is replaced by an empty state and animation falls to the idle
        /// branches.
        /// </summary>
        public bool OnCutScene { get; set; }
        protected float angle;
        public bool firstLoad;
        public bool firstLoadConclued;
        #endregion
        #region Atributos do Personagem
        /// <summary>
        /// When false, attacks and run animations are not started; the character only idles.
        /// </summary>
        public bool CanMove { get; set; }
        #endregion
        #region Joystick
        /// <summary>
        /// Both sticks are drawn at twice their default size; the right one is flagged IsRight.
        /// </summary>
        public VirtualThumbstickControl ThumbsticksLeft { get; protected set; }
        public VirtualThumbstickControl ThumbsticksRight { get; protected set; }
        #endregion
        #region Fight
        protected bool onBattle;
        public event SetBool BattleChanged;
        /// <summary>
        /// BattleChanged is raised before onBattle changes, so a handler that reads Fighting still
        /// sees the old value. Setting the same value raises nothing.
        /// </summary>
        public bool Fighting
        {
            get { return onBattle; }
            set
            {
                if (onBattle != value)
                {
                    if (BattleChanged != null)
                        BattleChanged(value);
                    onBattle = value;
                }
            }
        }
        #endregion
        /// <summary>
        /// Set by the constructor, not by Start.
        /// </summary>
        public static Player Current { get; set; }
        /// <summary>
        /// Does nothing when no scene is loaded. The old player is removed before the new one is
        /// added. new Player sets Current, so the camera assignment uses the new player.
        /// </summary>
        public static void Start(CharacterActorEnum c)
        {
            if (SceneBase.Current == null)
            {
                return;
            }
            if (Player.Current != null)
            {
                SceneBase.Current.RemoveControl(Player.Current);
            }
            SceneBase.Current.AddControl<Player>(new Player(c));
            Core.Instance.CameraManager.Camera3D = Player.Current.Camera;
        }

        /// <summary>
        /// Swaps the controlled character: takes it out of the scene, keeps the previous one (if
        /// another) in Tag, and moves the physics sphere to it.
        /// </summary>
        public static void Change(Character character)
        {
            // Requires both a current scene and a current player. The character is taken out of
            // the scene's Controls by ID so that it is only updated as the player's child.
            if (character != null)
            {
                if (SceneBase.Current.Controls.ContainsKey(character.ID))
                {
                    SceneBase.Current.Controls.Remove(character.ID);
                }
                // Passing the already-controlled character leaves its Tag unchanged.
                if (character != Player.Current.Character)
                    character.Tag = Player.Current.Character;
                Player.Current.RemoveControl(Player.Current.Character);
                Player.Current.AddControl<Character>(character);

                Player.Current.Character = character;
                // Moves the physics sphere to the new character so that the next physics update
                // starts from where it stands.
                Player.Current.Physics.Sphere.Position = character.Position;
                
            }
        }
        #region Construtores
        private Player(CharacterActorEnum c)
        {
            this.CanMove = true;

            // Current is set before anything else so that the code building the children can
            // already reach the new player.
            Player.Current = this;
            ThumbsticksLeft = new VirtualThumbstickControl();
            ThumbsticksLeft.CurrentSize *= 2;
            this.AddControl<VirtualThumbstickControl>(ThumbsticksLeft);

            ThumbsticksRight = new VirtualThumbstickControl();
            ThumbsticksRight.CurrentSize *= 2;
            ThumbsticksRight.IsRight = true;
            this.AddControl<VirtualThumbstickControl>(ThumbsticksRight);

            this.Quests = new QuestCollection();
            // The player's Name is taken from the created character.
            this.Character = CharacterManager.MakeCharacters(c);
            this.Name = this.Character.Name;
            this.AddControl<Character>(this.Character);
            this.Character.ChangeAnimation(AnimationTypeEnum.Idle);
            Camera = new PlayerCamera();
            Input = new PlayerInputWP7();
            Physics = new PlayerPhysics();

            // Timer_Tick clears Fighting; it is added as a child control with the others.
            Timer = new NTimer();
            Timer.Tick += this.Timer_Tick;
            this.AddControl<NTimer>(Timer);
        }
        /// <summary>
        /// Loaded from SaveData.Path once, when the Player type is initialised, not once per
        /// player.
        /// </summary>
        public static SaveData Save = SaveFile.Load<SaveData>(SaveData.Path);
        #endregion
        #region Propriedades
        public PlayerState CurrentState { get; protected set; }
        #endregion 
        #region Logica
        public override void Update()
        {

            //Camera
            Camera.Update();

            //Estado do player
            if (this.Character.ActorBattle.IsConcluded && !OnCutScene)
            {
                // Input is only read when no attack is pending. Otherwise an empty state is used,
                // so an attack cannot be triggered again mid-swing.
                CurrentState = Input.GetState();
            }
            else
            {
                CurrentState = new PlayerState();
            }
            //Logica do movimento
            //e colisao do player
            Position = Physics.Update();

            // Animation is only chosen once the scene's octree has loaded.
            if (!OnCutScene && this.CanMove && SceneBase.Current.SceneModel.OCTree.IsLoaded)
            {
                
                //Checa se existe 
                //Itens nas maos
                //para usar animacao
                if (this.Character.Holding != null
                    && this.Character.Holding.ContainsBone(BoneName.RightHand))
                {
                    // Holding anything on the right hand adds Armed to this frame's actions.
                    CurrentState.MovementState.ActionCollection.AddAction(ActionControlEnum.Armed);
                }
              
              //Animacao de ataque
                if (this.Character.ActorBattle.IsConcluded)
                {

                    if (CurrentState.MovementState.ActionCollection.Any(c => c == ActionControlEnum.Attack))
                    {
                        float speed = 0;
                        var clip = this.Character.ChangeAnimation(AnimationTypeEnum.Attack1, out speed);
                        // With no clip for the animation, no attack is queued.
                        if (clip != null)
                            this.Character.ActorBattle.Atk(ActionControlEnum.Attack, clip.Duration, speed, Color.Red);
                    }
                    else if (CurrentState.MovementState.ActionCollection.Any(c => c == ActionControlEnum.Special1))
                    {
                        float speed = 0;
                        var clip = this.Character.ChangeAnimation(AnimationTypeEnum.Special1, out speed);
                        if (clip != null)
                            this.Character.ActorBattle.Atk(ActionControlEnum.Special1, clip.Duration, this.Character.DefaultPlayer.Speed, Color.Red);
                    }
                    else if (CurrentState.MovementState.ActionCollection.Any(c => c == ActionControlEnum.Special2))
                    {
                        float speed = 0;
                        var clip = this.Character.ChangeAnimation(AnimationTypeEnum.Special2, out speed);
                        if (clip != null)
                            this.Character.ActorBattle.Atk(ActionControlEnum.Special2, clip.Duration, this.Character.DefaultPlayer.Speed, Color.Red);
                    }
                    else if (CurrentState.MovementState.IsRun)
                    {
                        // The model's rotation offset follows HorizontalRotation only while
                        // running.
                        this.Character.WorldOffset = Matrix.CreateRotationY(CurrentState.HorizontalRotation);
                        if (CurrentState.MovementState.IsArmed)
                            this.Character.ChangeAnimation(AnimationTypeEnum.RunArmed, CurrentState.Backward);
                        else
                            this.Character.ChangeAnimation(AnimationTypeEnum.Run, CurrentState.Backward);
                    }
                    //Se esta correndo
                    //Objeto esta nas maos
                    //harmed
                    //se nao mapeou a GamePad
                    //idle
                    //Else caso contrario
                    else if (CurrentState.MovementState.IsIdle)
                    {
                        if (CurrentState.MovementState.IsArmed)
                            this.Character.ChangeAnimation(AnimationTypeEnum.IdleArmed);
                        else
                            this.Character.ChangeAnimation(AnimationTypeEnum.Idle);
                    }
                }
            }
            else if (CurrentState.MovementState.IsArmed)
            {

                this.Character.ChangeAnimation(AnimationTypeEnum.IdleArmed);
            }
            else
            {
                this.Character.ChangeAnimation(AnimationTypeEnum.Idle);
            }


            //Atribui a posicao da logica
            //ao modelo 3d
            Character.Position = Position;

            // A single enemy sighting sets Fighting and restarts the countdown. With no sightings,
            // the 5000 ms timer runs, and its tick clears Fighting if there are still none. For
            // example, when the last enemy loses sight, battle mode ends about 5 seconds later.
            if (AICharacterBrain.EnemiesSeeingPlayer > 0)
            {
                Fighting = true;
                Timer.Enabled = false;
                Timer.Reset();
            }
            else
            {
                Timer.Interval = 5000;
                Timer.Enabled = true;
            }
            // Cleared once read, so the next read counts every enemy once, whether it updates
            // before or after the player (a reload re-adds controls in freed, earlier slots).
            AICharacterBrain.EnemiesSeeingPlayer = 0;
            base.Update();
        }
        public override void Dispose()
        {
            // The physics object is released after the child controls.
            base.Dispose();
            Physics.Dispose();
        }
        public override void Draw()
        {
            base.Draw();
        }
        #endregion

        #region IQuestInActor Members

        public QuestCollection Quests { get; set; }

        #endregion

        #region IActorPersonMap Members

        public string Name
        {
            get;
            set;
        }

        #endregion

        #region Timer Disable Weapon
        private NTimer Timer;
        private void Timer_Tick()
        {
            // Checked again at tick time, so a sighting since the timer started keeps Fighting
            // set.
            if (AICharacterBrain.EnemiesSeeingPlayer <= 0)
            {
                Fighting = false;
            }
        }
        #endregion

      
    }
}
