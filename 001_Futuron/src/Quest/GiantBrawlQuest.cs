using System;
using System.Collections.Generic;
using System.Linq;
using Nucleus;
using Microsoft.Xna.Framework;
using Futuron.Attribute;
using Nucleus.UI;
using System.Resources;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Futuron.UI.Gameplay;
using Futuron.Quest.History;
using Nucleus.Physics3D.Internal;
using Nucleus.Physics3D;

namespace Futuron.Quest
{
    /// <summary>
    /// Quest que dispara o Brawl de Otto com os dois Gigantes
    /// </summary>
    public class GiantBrawlQuest : QuestBankBase
    {
        Personage mecha;
        /// <summary>
        /// Broca que atravessa o Ergon após o diálogo com o Big One
        /// </summary>
        ActorControl drillPress;
        /// <summary>
        /// Rei Corvo para ativar o dialogo com o Big One
        /// </summary>
        Personage reiCorvo;
        /// <summary>
        /// Corvos que guardam a passagem para o Dextritos
        /// </summary>
        List<Personage> chrows = new List<Personage>();
        /// <summary>
        /// Declared but never filled or read in the code shown.
        /// </summary>
        List<Personage> assassins = new List<Personage>();
        /// <summary>
        /// Matriarca no player do chefe dos Robôs Assassinos
        /// </summary>
        Personage matriarca;
        /// <summary>
        /// Juliane no player do chefe dos Robôs Assassinos
        /// </summary>
        Personage juliane;
        /// <summary>
        /// Dialogo da matriarca e Juliane para libertar os outros Robôs Sabotadores
        /// </summary>
        private Boolean julianeDialogueDone;
        /// <summary>
        /// Dialogo de Otto com os chefes do Ergon Inferio
        /// </summary>
        private Boolean chrowDialogue1;
        /// <summary>
        /// The giant; placed relative to reiCorvo, so PutChrows must have run before it is created.
        /// </summary>
        Personage h4des;
        /// <summary>
        /// Trigger volume around Juliane; removed from physics on first player contact so the
        /// dialogue fires once.
        /// </summary>
        CollisionBBox triggerBox;
      
      /// <summary>
      /// Construtor da quest do Brawl do Otto com o Big One
      /// </summary>
      /// <param name="quest"></param>
        public GiantBrawlQuest(IQuest quest) : base(quest)
        {
            // Encerra o cenário do Dialogo com o Rei Corvo
            CageQuest.EndSceneState(null);
            // Adiciona o Mecha
            if (SceneBase.Current.Controls.ContainsKey("Mecha") && Player.Current.Character.ID != "Mecha")
            {
                // Only reached when a control keyed "Mecha" exists and the player is not already
                // the mech; otherwise the "Mecha" action is marked concluded so the quest is
                // skipped.
                mecha = SceneBase.Current["Mecha"] as Personage;
                mecha.Character.OnClick.Add(MechaEntry);
            }
            else // Pula a quest
                QuestManager.Singleton.Quests.ActionCollection["Mecha"].Conclued = true;            

            #region Chefe Robos Assassinos
            
            // Assumes a "Juliane" control is already in the scene; the cast gives null otherwise
            // and the next line throws.
            juliane = SceneBase.Current["Juliane"] as Personage;
            juliane.Character.CharacterType = CharacterTypeEnum.Npc;
            juliane.Character.Position = new Vector3(2248f, 307f, 9758f);
            // The physics sphere is moved along with the character position so both stay at the
            // same spot.
            juliane.AIManager.CharacterPhysics.Sphere.Position = juliane.Character.Position;
            juliane.AIManager.IsTrackTarget = false;
            // Cria a Matria no cenário
            if (!SceneBase.Current.Controls.ContainsKey("Matriarca"))
            {
                // Reuses an existing Matriarca when present so a second copy is never added to the
                // scene.
                matriarca = SceneBase.Current.AddControl<Personage>(
                    new Personage(CharacterActorEnum.Matriarca));
            }
            else
            {
                matriarca = SceneBase.Current["Matriarca"] as Personage;
            }
            // Placed 200 units along Z from Juliane, at the same X and Y.
            matriarca.AIManager.CharacterPhysics.Sphere.Position =
                new Vector3(2248f, 307f, 9558f);
            matriarca.AIManager.IsTrackTarget = false;

            #endregion
            // Cria a broca de perfuração
            drillPress = SceneBase.Current.AddControl<ActorControl>(
                 new ActorControl()
                 {
                     ID = "Furadeira",
                     ModelPlace = "models\\furadeira\\furadeira",
                     Position = new Vector3(1748f, 227f, 9458f),
                     Scale = new Vector3(0.1f)
                 });

            #region Cria os Corvos na cena

            // Centro da troca 
            PutChrows();
            // Big One
            h4des = SceneBase.Current.AddControl<Personage>(
                new Personage(CharacterActorEnum.H4DES, CharacterTypeEnum.None,
                    reiCorvo.Character.Position + new Vector3(100f, 120f, 800f), 50000f));
            // Turns the giant half a turn about Y, adding to its current yaw rather than replacing
            // it.
            h4des.Character.Rotation =
                h4des.Character.Rotation + new Vector3(0f, MathHelper.ToRadians(180f), 0f);
            // The control was already added through AddControl above; this adds the same instance
            // again.
            SceneBase.Current.AddControl<Personage>(h4des);

            #endregion

            // Seta a camera
            Core.Instance.CameraManager.Camera3D = Player.Current.Camera;
            Player.Current.Camera.Enabled = true;

            #region Cria a Box de colisão com Juliane para disparar o diálogo

            // Centred on Juliane's physics sphere, which was set just above; built after her
            // placement so the box sits where she stands.
            triggerBox = new CollisionBBox()
            {
                ObjectType = PhysicObjectType.Trigger,
                Position = juliane.AIManager.CharacterPhysics.Sphere.Position,
                Scale = Vector3.One * 3000f
            };
            triggerBox.OnCollision += DialogueJulianeCollision;
            Core.Instance.PhysicsManager3D.AddObject(triggerBox);

            #endregion

            // Processa as respostas de Otto nos diálogos
            GameplayUIs.Current.DialogBoxResponse.OnClick.Add(OttoResponse);
            // Called after all handlers are attached so the map points reflect this quest's state.
            QuestManager.UpdateQuestsPointInMap(true);
        }

        /// <summary>
        /// The Rei Corvo dialogue only starts after Juliane's dialogue has set julianeDialogueDone and
        /// before ChrowDialogue has run, so repeated "DeixemComigo" answers do nothing.
        /// </summary>
        public void OttoResponse(DialogueBoxResponse response)
        {
            var rp = response.Tag as DialogueResponse;
            // Assumes every response Tag is a DialogueResponse; any other Tag makes rp null and
            // this line throws.
            if (rp.ID == "DeixemComigo" && julianeDialogueDone && !chrowDialogue1)
            {
                // The end-of-text handler is attached before Click so it is in place when the
                // dialogue text starts.
                GameplayUIs.Current.DialogBox.EndTextEvent.Add(ChrowDialogue);
                Player.Current.Fighting = false;
                reiCorvo.Character.Click(true);
            }
        }

        /// <summary>
        /// Dispara o diálogo com Juliane
        /// </summary>
        /// <param name="obj"></param>
        void DialogueJulianeCollision(IPhysicObject3D obj)
        {
            // A zero bounds centre is taken as the player not yet being placed, and the collision
            // is ignored.
            if (Player.Current.Character.Bounds.Center == Vector3.Zero)
                return;

            // Dispara o diálogo
            if ((new BoundingSphere(Player.Current.Position, Player.Current.Character.BoundsRadius))
                .Intersects(triggerBox.Bounds))
            {
                // Removed before the dialogue starts so later collisions cannot attach
                // DialogueJuliane a second time.
                Core.Instance.PhysicsManager3D.RemoveObject(triggerBox);
                GameplayUIs.Current.DialogBox.EndTextEvent.Add(DialogueJuliane);
                Player.Current.Fighting = false;
                juliane.Character.Click(true);
            }
        }

        /// <summary>
        /// Dispara o diálogo com Juliane
        /// </summary>
        public void DialogueJuliane(DialogBoxTextItem dialogueText)
        {
            var text = dialogueText.Tag as DialogueText;
            if (text != null && text.ID == "LibertarOsOutros")
            {
                // Detached once the "LibertarOsOutros" line ends, so the follow-up runs only once.
                GameplayUIs.Current.DialogBox.EndTextEvent.Remove(DialogueJuliane);
                juliane.AIManager.IsTrackTarget = true;
                juliane.AIManager.TrackTarget =
                    new BoundingSphere(new Vector3(4795f, 255f, 11306f), 50f);
                matriarca.AIManager.IsTrackTarget = true;
                // Both robots head for the same sphere, radius 50, at the cage site from
                // CageQuest.
                matriarca.AIManager.TrackTarget = juliane.AIManager.TrackTarget;
                julianeDialogueDone = true;
            }
        }

        /// <summary>
        /// Dispara o diálogo 
        /// </summary>
        public void ChrowDialogue(DialogBoxTextItem dialogueText)
        {
            // Unlike DialogueJuliane, there is no null check here; a text item whose Tag is not a
            // DialogueText throws.
            if ((dialogueText.Tag as DialogueText).ID == "RobosAssassinosMate")
            {
                GameplayUIs.Current.DialogBox.EndTextEvent.Remove(ChrowDialogue);
                QuestManager.Singleton.Quests.ActionCollection["Libertar"].Conclued = true;
                chrowDialogue1 = true;
            }
        }
        /// <summary>
        /// Entra dentro do Mech quando clicado
        /// </summary>
        /// <param name="mecha"></param>
        private void MechaEntry(Character mecha)
        {
            // Unsubscribes first so a second click cannot switch the player again.
            mecha.OnClick.Remove(MechaEntry);
            Player.Change(mecha);
            QuestManager.Singleton.Quests.ActionCollection["Mecha"].Conclued = true;
            QuestManager.UpdateQuestsPointInMap(true);
        }

        #region Helper methods
        /// <summary>
        /// Cria um corvo inimigo na posição indicada
        /// </summary>
        /// <param name="type"></param>
        /// <param name="position"></param>
        private Personage GetChrow(CharacterActorEnum type, Vector3 position)
        {
            // Enemy with a 2000 value in the constructor, targeting the current player; PutChrows
            // later neutralises all CorvoVigia anyway.
            return new Personage(type, CharacterTypeEnum.Enemy, position, 2000f)
            {
                Character = { CharacterTargetType = CharacterTypeEnum.Automatic },
                AIManager = { CharacterTarget = Player.Current.Character },
                Visible = true, Enabled = true
            };
        }

        /// <summary>
        /// Coloca os corvos dentro da cena
        /// </summary>
        private void PutChrows()
        {
            // Reuses and re-shows an existing ReiCorvo; creates one only when the scene lacks it.
            if (SceneBase.Current.Controls.ContainsKey("ReiCorvo"))
            {
                reiCorvo = SceneBase.Current["ReiCorvo"] as Personage;
                reiCorvo.Visible = true;
                reiCorvo.Enabled = true;
            }
            else
            {
                reiCorvo = new Personage(CharacterActorEnum.ReiCorvo);
                SceneBase.Current.AddControl<Personage>(reiCorvo);
            }
            reiCorvo.Character.CharacterType = CharacterTypeEnum.Npc;
            reiCorvo.AIManager.CharacterPhysics.Sphere.Position = new Vector3(1362f, 280f, 9406f);
            // Physics sphere and character position get the same coordinates so they start in
            // agreement.
            reiCorvo.Character.Position = new Vector3(1362f, 280f, 9406f);
            reiCorvo.AIManager.IsTrackTarget = false;

            #region Corvos

            chrows.Add(GetChrow(CharacterActorEnum.CorvoVigia, new Vector3(1548f, 327f, 9158f)));
            chrows.Add(GetChrow(CharacterActorEnum.CorvoVigia, new Vector3(1148f, 327f, 9458f)));
            chrows.Add(GetChrow(CharacterActorEnum.CorvoVigia, new Vector3(1048f, 327f, 9058f)));
            for (int a = 0; a < chrows.Count; a++)
            {
                SceneBase.Current.AddControl<Personage>(chrows[a]);
            }

            // Also catches CorvoVigia left in the scene from before, such as CageQuest's guard,
            // not only the three just added.
            IEnumerable<IControl> personages = SceneBase.Current.Controls.Values.Where(
                c => c is Personage && (c as Personage).Character.CharacterActor == 
                    CharacterActorEnum.CorvoVigia);
            // The query is lazy, so Count and ElementAt re-run the filter each pass, which is
            // quadratic in the number of controls.
            for (int a = 0; a < personages.Count(); a++)
            {
                Personage personage = (Personage)personages.ElementAt(a);
                // Turns every watcher crow passive with no target or tracking, while still raising
                // it to level 5 with distributed attributes.
                personage.Character.CharacterType = CharacterTypeEnum.None;
                personage.Character.CharacterTargetType = CharacterTypeEnum.None;
                personage.AIManager.IsTrackTarget = false;
                personage.AIManager.CharacterBrain.FarPlaneDistance = 2000f;
                personage.Character.Attributes.ChangeLevel(5f);
                personage.Character.Attributes.AutoDistribution();
                personage.AIManager.CharacterTarget = null;
            }

            #endregion
            
        }
        #endregion
    }
}
