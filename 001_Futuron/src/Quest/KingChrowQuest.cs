/*
 * Scripts the ReiCorvo encounter. The constructor starts a cutscene, removes every CorvoVigia
 * personage from the scene, finds or creates the scene's characters, and places ReiCorvo at
 * H4DES's X and Z. A timer then ends the cutscene, calls Click on ReiCorvo's character and hooks
 * KingChrowEndDialog to the dialog box's end-of-text event. When the text with ID SaiaDesteMecha
 * ends, ReiCorvo is sent to a fixed point, the DerrotarReiCorvo action is concluded, and a second
 * timer starts the Lar quest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Futuron.Quest.History;
using Futuron.UI.Gameplay;
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.UI;
using Nucleus.Physics3D;

namespace Futuron.Quest
{
    public class KingChrowQuest : QuestBankBase
    {
        private List<Personage> chrows = new List<Personage>();
        private List<Personage> assassins = new List<Personage>();
        private Personage mecha;
        private ActorControl drillPress;
        private Personage reiCorvo;
        private Personage matriarca;
        private Personage juliane;
        private Personage h4des;

        public KingChrowQuest(IQuest quest)
            : base(quest)
        {
            Player.Current.OnCutScene = true;

            var crows = SceneBase.Current.Controls.Where((c) => c.Value is Personage &&
                                                                (c.Value as Personage).Character.CharacterActor == CharacterActorEnum.CorvoVigia).Select((c) => (Personage)c.Value);

            // Removal counts down from the last match. crows is a deferred query over Controls, so
            // each ElementAt runs it again, and counting down keeps the index within the matches
            // even if removal shrinks the results.
            int count = crows.Count() - 1;

            for (int i = count; i >= 0; i--)
            {
                var p = crows.ElementAt(i);
                p.Dispose();
                SceneBase.Current.RemoveControl(p);
            }

            // LoadPersons must run first, because the lines below read reiCorvo and h4des.
            LoadPersons();

            reiCorvo.Enabled = true;
            reiCorvo.Visible = true;
            // ReiCorvo keeps its own height but takes H4DES's X and Z. The character and its
            // physics sphere are set together so the two agree.
            reiCorvo.Character.Position = reiCorvo.AIManager.CharacterPhysics.Sphere.Position = new Vector3(h4des.AIManager.CharacterPhysics.Sphere.Position.X,
                reiCorvo.AIManager.CharacterPhysics.Sphere.Position.Y,
                h4des.AIManager.CharacterPhysics.Sphere.Position.Z);
            var _timerEvent = Core.Instance.EventManager.Add<TimerEvent>(new TimerEvent(1, 0, false));
            _timerEvent.CallEvent.Add(KingChrowDialog);

            _timerEvent.Start();
        }

        public void KingChrowDialog(TimerEvent timerEvent)
        {
            Player.Current.OnCutScene = false;
            Player.Current.Fighting = false;
            reiCorvo.Character.Click(true);
            GameplayUIs.Current.DialogBox.EndTextEvent.Add(KingChrowEndDialog);
        }

        public void KingChrowEndDialog(DialogBoxTextItem dialogBoxText)
        {
            // Only the text with ID SaiaDesteMecha goes on, and the handler then unhooks itself so
            // this branch runs once.
            var d = dialogBoxText.Tag as DialogueText;
            if (d != null && d.ID == "SaiaDesteMecha")
            {
                GameplayUIs.Current.DialogBox.EndTextEvent.Remove(KingChrowEndDialog);
                reiCorvo.Visible = true;
                reiCorvo.AIManager.IgnoreCollision = true;
                reiCorvo.AIManager.IsTrackTarget = true;
                // Target sphere of radius 50 at a fixed point; with collision ignored and
                // MoveSpeed 780, ReiCorvo heads there.
                reiCorvo.AIManager.TrackTarget = new BoundingSphere(new Vector3(10946, 3678, 19500), 50);
                reiCorvo.Character.MoveSpeed = 780;
                QuestManager.Singleton.Quests.ActionCollection["DerrotarReiCorvo"].Conclued = true;

                var _timer = Core.Instance.EventManager.Add(new TimerEvent(1, 0, false));
                _timer.CallEvent.Add((timerEvent) =>
                {
                    QuestHelper.StartQuest(QuestManager.Singleton.Quests["Lar"]);
                });
                _timer.Start();
            }
        }

        /// <summary>
        /// Each character is reused if the scene already has a control under that key, and
        /// otherwise created and added, so the quest starts whether or not earlier scenes left
        /// them. Juliane is only looked up.
        /// </summary>
        private void LoadPersons()
        {
            juliane = SceneBase.Current["Juliane"] as Personage;

            if (!SceneBase.Current.Controls.ContainsKey("Matriarca"))
            {
                matriarca = SceneBase.Current.AddControl(new Personage(CharacterActorEnum.Matriarca));
            }
            else
            {
                matriarca = SceneBase.Current["Matriarca"] as Personage; 
            }

            if (SceneBase.Current.Controls.ContainsKey("ReiCorvo"))
            {
                reiCorvo = SceneBase.Current["ReiCorvo"] as Personage;
                reiCorvo.Visible = true;
                reiCorvo.Enabled = true;
            }
            else
            {
                reiCorvo = new Personage(CharacterActorEnum.ReiCorvo);
                SceneBase.Current.AddControl(reiCorvo);
            }

            if (SceneBase.Current.Controls.ContainsKey("Furadeira"))
            {
                drillPress = SceneBase.Current["Furadeira"] as ActorControl;
            }
            else
            {
                drillPress = SceneBase.Current.AddControl(new ActorControl()
                {
                    ID = "Furadeira",
                    ModelPlace = "models\\furadeira\\furadeira",
                    Position = new Vector3(1748, 227, 9458),
                    Scale = new Vector3(0.1f)
                }); 
            }
            if (SceneBase.Current.Controls.ContainsKey("H4DES"))
            {
                h4des = SceneBase.Current["H4DES"] as Personage;
            }
            else
            {
                // A new H4DES is placed relative to reiCorvo's position, so reiCorvo must already
                // be assigned, and it is then turned 180 degrees about Y.
                h4des = SceneBase.Current.AddControl(new Personage(CharacterActorEnum.H4DES, CharacterTypeEnum.None, reiCorvo.Character.Position + new Vector3(100, 120, 800), 50000));
                h4des.Character.Rotation += new Vector3(0, MathHelper.ToRadians(180), 0);
                SceneBase.Current.AddControl(h4des);
            }
        }
    }
}
