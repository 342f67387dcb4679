/*
 * Builds a captive scene with the player, Juliane, Matriarca and the other NPCs inside hanging
 * cages, then plays a keyframed swing of the player's cage before freeing them. The constructor
 * loads the cage model (or reuses it), places the characters, adds a swing and a door animation to
 * the cage timeline and hooks the dialogue and end-of-animation callbacks. Until
 * FinishCageAnimation sets ottoEscape, Update copies the swing transform onto the cage meshes and
 * moves the caged characters with it; after that, only the door animation is applied.
 * FinishCageAnimation also turns the guard crow into an enemy, and Update marks a quest action
 * done once that guard dies. The static EndSceneState rebuilds the final opened-cage layout
 * directly, without animating it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nucleus;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Futuron.UI.Gameplay;
namespace Futuron.Quest
{
    /// <summary>
    /// Quest da gaiola do Rei Corvo, da qual Otto escapa
    /// </summary>
    public class CageQuest : QuestBankBase
    {
        /// <summary>
        /// Gaiolas do Rei Corvo
        /// </summary>
        ActorControl cages;
        /// <summary>
        /// Gaiola de Otto
        /// </summary>
        NucleusModelMesh ottoCage;
        /// <summary>
        /// Corda da gaiola de Otto
        /// </summary>
        NucleusModelMesh ottoCageRope;
        /// <summary>
        /// Porta da gaiola de Otto
        /// </summary>
        NucleusModelMesh ottoCageDoor;
        /// <summary>
        /// Animação do balanço da gaiola
        /// </summary>
        Anim_Actor cageAnimation;
        /// <summary>
        /// Animação da abertura da porta da gaiola
        /// </summary>
        Anim_Actor cageDoorAnimation;
        Personage juliane;
        Personage matriarca;
        Personage pedro;
        /// <summary>
        /// Corvo que guarda a gaiola
        /// </summary>
        Personage crowGuard;
        /// <summary>
        /// Base positions captured in the constructor; Update adds the cage offset to them each
        /// frame rather than accumulating movement.
        /// </summary>
        Vector3 julianePosition;
        Vector3 ottoPosition;
        Vector3 matriarcaPosition;
        /// <summary>
        /// Indica se Otto já saiu da gaiola
        /// </summary>
        Boolean ottoEscape;
        /// <summary>
        /// Latches the first frame the guard is seen dead, so the "MateCorvoVigia" action is
        /// concluded only once.
        /// </summary>
        Boolean deadCrow;
        /// <summary>
        /// Construtor da quest da gaiola do Rei Corvo
        /// </summary>
        /// <param name="quest"></param>
        public CageQuest(IQuest quest)
            : base(quest)
        {
            // Adiciona as gaiolas à cena e coloca os NPCs dentro delas
            cages = LoadCages();
            // Null makes SendNpcsToCage pick the NPCs from the scene itself; Matriarca is added
            // after this call, so she is not among them, and Juliane's position is overwritten
            // below.
            SendNpcsToCage(null);

            // Coloca Matriarca dentro da gaiola
            matriarca = SceneBase.Current.AddControl<Personage>(
                new Personage(CharacterActorEnum.Matriarca));
            // The physics sphere is set and then read back, so matriarcaPosition holds the value
            // Update offsets from.
            matriarca.AIManager.CharacterPhysics.Sphere.Position = new Vector3(4895f, 320f, 11306f);
            matriarcaPosition = matriarca.AIManager.CharacterPhysics.Sphere.Position;
            // Coloca Juliane dentro da gaiola
            juliane = SceneBase.Current["Juliane"] as Personage;
            juliane.AIManager.CharacterPhysics.Sphere.Position = new Vector3(4795f, 320f, 11206f);
            juliane.AIManager.CharacterTarget = null;
            juliane.Character.CharacterType = CharacterTypeEnum.Npc;
            julianePosition = juliane.AIManager.CharacterPhysics.Sphere.Position;

            // Processa a resposta
            GameplayUIs.Current.DialogBoxResponse.OnClick.Add(ResponseText);
            Player.Current.Character.Attributes.HP = Player.Current.Character.Attributes.MaxHP;

            // Coloca o player dentro da gaiola
            Player.Current.CanMove = false;
            Player.Current.Character.Position = new Vector3(4795f, 330f, 11306f);
            // Character and physics sphere positions are kept equal here, in Update and in
            // FinishCageAnimation.
            Player.Current.Physics.Sphere.Position = Player.Current.Character.Position;
            ottoPosition = Player.Current.Physics.Sphere.Position;

            #region Animação da gaiola

            // Meshes 5, 6 and 7 of the cage model are taken as Otto's cage, rope and door;
            // EndSceneState uses the same indices, so both depend on the model's mesh order.
            ottoCage = cages.NucleusModel.Meshes[5];
            ottoCageRope = cages.NucleusModel.Meshes[6];
            ottoCageDoor = cages.NucleusModel.Meshes[7];
            Vector3 cagePosition = ottoCage.World.GetPosition();

            // Frames give position, rotation in radians and frame number: the cage swings to X
            // 400, -400, 800, -800 at frames 50, 150, 300 and 400, tilting ±10° (the last swing
            // ±5°), then reaches (-1200, -300, 0) at frame 480.
            cageAnimation = new Anim_Actor(ottoCage.World);
            cageAnimation.SubmitFrame(cagePosition, Vector3.Zero, null, 0);
            cageAnimation.SubmitFrame(new Vector3(400f, cagePosition.Y + 50f, 0f),
                new Vector3(MathHelper.ToRadians(10f), 0f, MathHelper.ToRadians(10f)), null, 50);
            cageAnimation.SubmitFrame(new Vector3(-400f, cagePosition.Y + 50f, 0f),
                new Vector3(MathHelper.ToRadians(-10f), 0f, MathHelper.ToRadians(-10f)), null, 150);
            cageAnimation.SubmitFrame(new Vector3(800f, cagePosition.Y + 50f, 0f),
                new Vector3(MathHelper.ToRadians(10f), 0f, MathHelper.ToRadians(10f)), null, 300);
            cageAnimation.SubmitFrame(new Vector3(-800f, cagePosition.Y + 50f, 0f),
                new Vector3(MathHelper.ToRadians(-5f), 0f, MathHelper.ToRadians(-5f)), null, 400);
            // This final translation is the same one EndSceneState applies directly to the cage
            // and rope.
            cageAnimation.SubmitFrame(new Vector3(-1200f, -300f, 0f),
                new Vector3(MathHelper.ToRadians(-10f), 0f, MathHelper.ToRadians(-10f)), null, 480);
            cages.TimeLine.AddAnimation(cageAnimation);

            // The door animation starts at frame 500, after the swing's last frame at 480, and
            // holds (-1200, -150, 0) while rotating from zero to 30° on X and Z over 130 frames;
            // Update applies it only once ottoEscape is set.
            cageDoorAnimation = new Anim_Actor(ottoCageDoor.World);
            cageDoorAnimation.StartFrame = 500;
            cageDoorAnimation.SubmitFrame(new Vector3(-1200f, -150f, 0f), Vector3.Zero, null, 0);
            cageDoorAnimation.SubmitFrame(new Vector3(-1200f, -150f, 0f),
                Vector3Util.ToRadians(new Vector3(30f, 0f, 30f)), null, 130);
            cages.TimeLine.AddAnimation(cageDoorAnimation);

            // When the swing reaches its end frame, FinishCageAnimation frees the characters and
            // unsubscribes itself.
            cageAnimation.OnEndFrame.Add(FinishCageAnimation);

            #endregion

            // Ponha corvo guardião da gaiola
            crowGuard = new Personage(CharacterActorEnum.CorvoVigia, CharacterTypeEnum.Npc,
                new Vector3(2872f, 280f, 10724f), 30000f);
            // The guard stays an Npc until FinishCageAnimation switches it to Enemy with the
            // player as target.
            SceneBase.Current.AddControl<Personage>(crowGuard);
            crowGuard.Visible = true; crowGuard.Enabled = true;
        }

        /// <summary>
        /// Adiciona os Personages ao interior das gaiolas
        /// </summary>
        private static void SendNpcsToCage(IEnumerable<Personage> npcs)
        {
            // With no list, every Personage in the scene is used except Mecanic, Mecha and
            // CorvoVigia actors and characters whose type is None; their order follows the scene's
            // control enumeration and decides which cage each one gets.
            if (npcs == null)
            {
                npcs = SceneBase.Current.Controls.Where(c => c.Value is Personage)
                    .Select(c => (Personage)c.Value);
                npcs = npcs.Where(c => c.Character.CharacterActor != CharacterActorEnum.Mecanic && 
                                       c.Character.CharacterActor != CharacterActorEnum.Mecha &&
                                       c.Character.CharacterActor != CharacterActorEnum.CorvoVigia && 
                                       c.Character.CharacterType != CharacterTypeEnum.None);
            }

            // The NPCs are split into three groups: len, len and the remainder. For example, 8
            // NPCs give len 2, so indices 0–1 go to the first cage, 2–3 to the second and 4–7 to
            // the third; with fewer than 3, len is 0 and all of them go to the third cage.
            int len = npcs.Count() / 3;
            // Each NPC sits on a circle of radius 65 around its cage centre, at an angle of 45°
            // times its overall index a; index 0 lands at (4652, 700, 10730), and eight indices
            // complete a circle.
            for (int a = 0; a < len; a++)
                npcs.ElementAt(a).AIManager.CharacterPhysics.Sphere.Position =
                    new Vector3(4717f - 65f * (float)Math.Cos(MathHelper.ToRadians(a * 45)),
                        700f, 10730f + 65f * (float)Math.Sin(MathHelper.ToRadians(a * 45)));

            for (int a = len; a < len * 2; a++)
                npcs.ElementAt(a).AIManager.CharacterPhysics.Sphere.Position =
                    new Vector3(5220f - 65f * (float)Math.Cos(MathHelper.ToRadians(a * 45)),
                        960f, 10652f + 65f * (float)Math.Sin(MathHelper.ToRadians(a * 45)));

            for (int a = len * 2; a < npcs.Count(); a++)
                npcs.ElementAt(a).AIManager.CharacterPhysics.Sphere.Position =
                    new Vector3(5269f - 65f * (float)Math.Cos(MathHelper.ToRadians(a * 45)),
                        900f, 11134f + 65f * (float)Math.Sin(MathHelper.ToRadians(a * 45)));

            // Pedro is looked up by ID and moved to his own spot after the loops, overriding any
            // cage position he got above, whatever list was passed.
            Personage pedro = SceneBase.Current["Pedro"] as Personage;
            pedro.AIManager.CharacterPhysics.Sphere.Position = new Vector3(5079f, 800f, 11668f);
        }

        /// <summary>
        /// Encerra o cenário, deixando a gaiola de Otto aberta
        /// </summary>
        /// <param name="npcs"></param>
        public static void EndSceneState(IEnumerable<Personage> npcs)
        {
            // Adiciona as gaiolas à cena e coloca os NPCs dentro delas
            ActorControl cages = LoadCages();
            // An explicit list is positioned as given; null re-selects the NPCs from the scene, as
            // in the constructor.
            SendNpcsToCage(npcs);

            #region Abre a gaiola
            NucleusModelMesh ottoCage = cages.NucleusModel.Meshes[5];
            NucleusModelMesh ottoCageRope = cages.NucleusModel.Meshes[6];
            NucleusModelMesh ottoCageDoor = cages.NucleusModel.Meshes[7];
            // The cage's scale is kept, its current orientation quaternion has ToRadians(-10)
            // added to the X and Z components, and it is translated to the swing's final position.
            Quaternion cageOrientation = ottoCage.World.GetOrientation();
            ottoCage.World = Matrix.CreateScale(ottoCage.World.GetScale()) *
                Matrix.CreateFromQuaternion(new Quaternion(cageOrientation.X + MathHelper.ToRadians(-10f), cageOrientation.Y, cageOrientation.Z + MathHelper.ToRadians(-10f), cageOrientation.W)) *
                        Matrix.CreateTranslation(new Vector3(-1200f, -300f, 0f));
            // The rope gets the same transform as the cage, so the two stay together.
            ottoCageRope.World = Matrix.CreateScale(ottoCageRope.World.GetScale()) *
                Matrix.CreateFromQuaternion(new Quaternion(cageOrientation.X + MathHelper.ToRadians(-10f), cageOrientation.Y, cageOrientation.Z + MathHelper.ToRadians(-10f), cageOrientation.W)) *
                        Matrix.CreateTranslation(new Vector3(-1200f, -300f, 0f));
            // The door uses the cage's scale, which is unchanged by the assignment above, with the
            // 30°, 0, 30° rotation and the (-1200, -150, 0) position of the door animation's last
            // frame.
            ottoCageDoor.World = Matrix.CreateScale(ottoCage.World.GetScale()) *
                Matrix.CreateFromQuaternion(QuaternionUtil.DegreesVectorToQuaternion(
                new Vector3(30, 0, 30))) *
                Matrix.CreateTranslation(new Vector3(-1200, -150, 0));
            #endregion
        }

        /// <summary>
        /// Cria a gaiola e adiciona o ModelPhysics ao Core. Caso já exista, retorna a gaiola.
        /// </summary>
        /// <returns>Gaiolas do Rei Corvo</returns>
        private static ActorControl LoadCages()
        {
            // Reusing the control with ID "Cages" lets both the constructor and EndSceneState call
            // this without adding a second cage model.
            if (!SceneBase.Current.Controls.ContainsKey("Cages"))
            {
                ActorControl cages = new ActorControl
                {
                    ID = "Cages",
                    ModelPlace = "models\\gaiola\\gaiolas.nm",
                    Position = new Vector3(4795f, 255f, 11306f),
                    Scale = Vector3.One * 0.4f
                };
                return SceneBase.Current.AddControl<ActorControl>(cages);
            }
            else
                return SceneBase.Current["Cages"] as ActorControl;
        }

        /// <summary>
        /// Abre gaiola quando clica no botão de acordar do diálogo
        /// </summary>
        public void ResponseText(Nucleus.UI.DialogueBoxResponse boxResponse)
        {
            // Responses whose Tag is not a DialogueResponse are ignored.
            if (boxResponse.Tag is Futuron.Quest.History.DialogueResponse)
            {
                Futuron.Quest.History.DialogueResponse dialogueResponse =
                    boxResponse.Tag as Futuron.Quest.History.DialogueResponse;
                if (dialogueResponse.ID == "EuMeViro")
                {
                    Core.Instance.AnimationManager.Restart();
                }
            }
        }

        /// <summary>
        /// Tira Otto, Matriarca e Juliane da gaiola ao fim da animação e solta o corvo guardião
        /// </summary>
        private void FinishCageAnimation(Anim_Actor animActor)
        {
            // Unsubscribing first makes this run only once, even if the end frame is reported
            // again.
            cageAnimation.OnEndFrame.Remove(FinishCageAnimation);
            // Once set, Update stops driving the cage and characters with the swing and applies
            // only the door animation.
            ottoEscape = true;
            // The player and both companions are moved to fixed ground positions outside the cage.
            Player.Current.Character.Position = new Vector3(4319f, 280f, 11305f);
            Player.Current.Physics.Sphere.Position = Player.Current.Character.Position;
            matriarca.AIManager.CharacterPhysics.Sphere.Position = new Vector3(4389f, 280f, 11385f);
            juliane.AIManager.CharacterPhysics.Sphere.Position = new Vector3(4360f, 280f, 11265f);
            Player.Current.CanMove = true;
            // The guard now chases the player; Update watches for its death.
            crowGuard.AIManager.CharacterTarget = Player.Current.Character;
            crowGuard.Character.CharacterType = CharacterTypeEnum.Enemy;
        }

        /// <summary>
        /// Anima Otto, Juliane e Matriarca enquanto estão dentro da gaiola
        /// </summary>
        public override void Update()
        {
            #region Anima a gaiola de Otto

            // While caged, the cage, door and rope all take the swing matrix, and each character
            // gets cagePosition / 2.5 added to its base position; for example, a cage at X 400
            // shifts them by 160 on X.
            if (!ottoEscape)
            {
                ottoCage.World = cageAnimation.World;
                ottoCageDoor.World = cageAnimation.World;
                ottoCageRope.World = cageAnimation.World;
                Vector3 cagePosition = ottoCage.World.GetPosition();
                juliane.AIManager.CharacterPhysics.Sphere.Position = julianePosition + cagePosition / 2.5f;
                matriarca.AIManager.CharacterPhysics.Sphere.Position = matriarcaPosition + cagePosition / 2.5f;
                Player.Current.Character.Position = ottoPosition + cagePosition / 2.5f;
                Player.Current.Physics.Sphere.Position = Player.Current.Character.Position;
            }
            else
                ottoCageDoor.World = cageDoorAnimation.World;

            #endregion

            // Verifica se o Corvo foi morto
            if (!deadCrow && crowGuard.Character.IsDead)
            {
                // Assumes the player's ActionCollection contains a "MateCorvoVigia" entry.
                Player.Current.Quests.ActionCollection["MateCorvoVigia"].Conclued = true;
                deadCrow = true;
            }
            // The quest's base update runs after the cage and guard logic every frame.
            base.Update();
        }
    }
}
