/*
 * Scripts the escape with the crows. Construction calls CageQuest.EndSceneState, gathers the
 * mechanic, Juliane and the Matriarca, moves the player and those two companions to a start point,
 * and arms a trigger box around the mechanic. When the player enters the box, the mechanic is
 * clicked, ReiCorvo and three CorvoVigia are placed, and the end of the BoaSorte line hands the
 * view to a camera aimed at ReiCorvo. The end of the LevemMatriarca line sends the crows and
 * companions toward a meeting sphere. Update then polls ReiCorvo's arrival to conclude the Armas
 * action, start BrigaDeGigantes and give the camera back to the player.
 */
#region Using

using System.Collections.Generic;
using Futuron.Quest.History;
using Futuron.UI.Gameplay;
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.Physics3D;
using Nucleus.Physics3D.Internal;
using Nucleus.UI;

#endregion

namespace Futuron.Quest
{
    public class FreedomQuest : QuestBankBase
    {
        private Personage matriarca;
        private Personage juliane;
        private Personage mecanico;
        private Personage mecha;
        private Personage reiCorvo;
        private TargetCamera3D chrowCamera;
        private bool chrowEscape = false;
        private bool chrowEscapeConclued = false;
        private List<Personage> chrows = new List<Personage>();
        private ActorControl cameraControl = new ActorControl();
        private CollisionBBox qCol;

        public FreedomQuest(IQuest quest)
            : base(quest)
        {
            CageQuest.EndSceneState(null);

            this.mecanico = SceneBase.Current["Mecanico"] as Personage;
            // The same point as the centre of the trigger box built below.
            this.mecanico.AIManager.CharacterPhysics.Sphere.Position = new Vector3(1833, 728, -8047);

            mecha = SceneBase.Current["Mecha"] as Personage;

            juliane = (SceneBase.Current["Juliane"] as Personage);
            juliane.Character.CharacterType = CharacterTypeEnum.Npc;

            if (!SceneBase.Current.Controls.ContainsKey("Matriarca"))
            {
                this.matriarca = SceneBase.Current.AddControl<Personage>(new Personage(CharacterActorEnum.Matriarca));
            }
            else
            {
                this.matriarca = (SceneBase.Current["Matriarca"] as Personage);
            } 
            
            // A trigger with EventRepeat 1 and scale 1500 around the mechanic. MecanicDialogue
            // sets ExecCount back to 0 for non-player hits, so the single allowed run is kept for
            // the player.
            qCol = new CollisionBBox();
            qCol.ObjectType = PhysicObjectType.Trigger;
            qCol.EventRepeat = 1;
            qCol.Position = new Vector3(1833, 728, -8047f);
            qCol.Scale = Vector3.One * 1500.0f;
            qCol.OnCollision += new SetIPhysicObject3D(MecanicDialogue);
            Core.Instance.PhysicsManager3D.AddObject(qCol);

            // Both the character and its physics sphere are moved. The Matriarca and Juliane are
            // set a few tens of units around the same point; for example, the Matriarca sits at
            // +70 on X and +80 on Z.
            Player.Current.Character.Position = new Vector3(4319, 280, 11305);
            Player.Current.Physics.Sphere.Position = Player.Current.Character.Position;

            this.matriarca.AIManager.CharacterPhysics.Sphere.Position = new Vector3(4389, 280, 11385);
            this.juliane.AIManager.CharacterPhysics.Sphere.Position = new Vector3(4360, 280, 11265);

            // Stays subscribed for the rest of the quest; EndChrowTalk itself filters for the
            // LevemMatriarca line.
            GameplayUIs.Current.DialogBox.EndTextEvent.Add(this.EndChrowTalk);
        }

        public void EndChrowTalk(DialogBoxTextItem dialog)
        {
            if (dialog.Tag is DialogueText && (dialog.Tag as DialogueText).ID == "LevemMatriarca")
            {
                // A null ReiCorvo means the mechanic path never ran PutChrows. Skipping the call
                // otherwise keeps the crows from being placed a second time.
                if (reiCorvo == null)
                {
                    this.PutChrows();
                }
                
                // All crows, ReiCorvo, Juliane and the Matriarca head for the same radius-300
                // sphere at speed 200, but Update checks only ReiCorvo's arrival.
                for (int j = 0; j < chrows.Count; j++)
                {
                    chrows[j].AIManager.IsTrackTarget = true;
                    chrows[j].AIManager.TrackTarget = new Microsoft.Xna.Framework.BoundingSphere(new Vector3(3222, 217, 10463), 300);
                    chrows[j].Character.MoveSpeed = 200.0f;
                }
                reiCorvo.AIManager.TrackTarget = new Microsoft.Xna.Framework.BoundingSphere(new Vector3(3222, 217, 10463), 300);
                reiCorvo.AIManager.IsTrackTarget = true;
                reiCorvo.Character.MoveSpeed = 200f;

                juliane.AIManager.IsTrackTarget = true;
                juliane.AIManager.TrackTarget = new Microsoft.Xna.Framework.BoundingSphere(new Vector3(3222, 217, 10463), 300);
                juliane.Character.MoveSpeed = 200f;

                matriarca.AIManager.IsTrackTarget = true;
                matriarca.AIManager.TrackTarget = new Microsoft.Xna.Framework.BoundingSphere(new Vector3(3222, 217, 10463), 300);
                matriarca.Character.MoveSpeed = 200f;

                // Arms the arrival check in Update.
                chrowEscape = true;        
                QuestManager.UpdateQuestsPointInMap(true);   
            }
        }

        private void SiegeOfCrowsEntry()
        {
            // The player's camera is switched off before the new one takes over, and Update
            // switches it back on when ReiCorvo arrives.
            Player.Current.Camera.Enabled = false;

            chrowCamera = new TargetCamera3D();
            // Near and far planes are copied from the camera that is still active, which must
            // happen before Camera3D is replaced below.
            chrowCamera.NearPlane = Core.Instance.CameraManager.Camera3D.NearPlane;
            chrowCamera.FarPlane = Core.Instance.CameraManager.Camera3D.FarPlane;

            // Looks at ReiCorvo from 800 units back on X and Z and 800 units up. It is updated and
            // drawn once here, then updated every frame by Update.
            chrowCamera.Position = reiCorvo.Character.Position + new Vector3(-800, 800, -800);
            chrowCamera.Target = reiCorvo.Character.Position;
            chrowCamera.Update();
            chrowCamera.Draw();

            Core.Instance.CameraManager.Camera3D = chrowCamera;


            Player.Current.Fighting = false;
            reiCorvo.Character.Click(true);
        }

        private void MecanicDialogue(IPhysicObject3D target)
        {
            // Only the player coming to the mechanic counts: another sphere (the mechanic's own)
            // gives its hit back.
            if (target != Player.Current.Physics.Sphere)
            {
                qCol.ExecCount = 0;
                return;
            }
            // PutChrows runs here, so ReiCorvo is set before SiegeOfCrowsEntry reads his position
            // after the BoaSorte line.
            Player.Current.Fighting = false;
            mecanico.Character.Click(true);
            PutChrows();

            GameplayUIs.Current.DialogBox.EndTextEvent.Add(this.MecanicDialolgueEndText);
        }

        public void MecanicDialolgueEndText(DialogBoxTextItem dialogText)
        {
            if (dialogText.Tag != null && dialogText.Tag is DialogueText &&
                (dialogText.Tag as DialogueText).ID == "BoaSorte")
            {
                // Removing this handler on the BoaSorte line makes the camera switch happen only
                // once; every other line passes through it until then.
                GameplayUIs.Current.DialogBox.EndTextEvent.Remove(this.MecanicDialolgueEndText);
                SiegeOfCrowsEntry();
                QuestManager.UpdateQuestsPointInMap(true);
            }
        }

        public override void Update()
        {
            if (chrowCamera != null)
            {
                chrowCamera.Update();
            }

            if (chrowEscape && !chrowEscapeConclued)
            {
                // Polled each frame. Once chrowEscapeConclued turns true, the outer check fails,
                // so the quest changes below run a single time.
                chrowEscapeConclued = this.reiCorvo.AIManager.TrackTargetConclued;
                if (chrowEscapeConclued)
                {
                    QuestManager.Singleton.Quests.ActionCollection["Armas"].Conclued = true;
                    QuestHelper.StartQuest(QuestManager.Singleton.Quests["BrigaDeGigantes"]);
                    Core.Instance.CameraManager.Camera3D = Player.Current.Camera;
                    Player.Current.Camera.Enabled = true;
                }
            }

            base.Update();
        }

        private void PutChrows()
        {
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

            // ReiCorvo is placed here whether he was reused or newly created, at a fixed point
            // near the player's start.
            reiCorvo.AIManager.CharacterPhysics.Sphere.Position = new Vector3(4019, 280, 11705);
            reiCorvo.Character.CharacterType = CharacterTypeEnum.Npc;

            chrows.Add(this.GetChrow(CharacterActorEnum.CorvoVigia,
                new Vector3(4219, 280, 11205)));
            chrows.Add(this.GetChrow(CharacterActorEnum.CorvoVigia,
                new Vector3(4319, 280, 11405)));
            chrows.Add(this.GetChrow(CharacterActorEnum.CorvoVigia,
                new Vector3(4119, 280, 11305)));

            // Adds every crow in the list to the scene, including the three just created.
            for (int i = 0; i < chrows.Count; i++)
            {
                SceneBase.Current.AddControl<Personage>(chrows[i]);
            }
        }

        private Personage GetChrow(CharacterActorEnum type, Vector3 position)
        {
            // Each crow is an Npc, visible and enabled from the start.
            return new Personage
                (type, CharacterTypeEnum.Npc, position, 50000f){ Visible = true, Enabled = true };
        }
    }
}
