/*
 * Drives the assassin stage of the story. Construction finds or creates the characters the stage
 * needs, turns every CorvoVigia character already in the scene into an enemy aimed at the player,
 * and arms a timer whose callback spawns five hidden RoboAssassino enemies. The assassins list is
 * the state the timer callback fills and Update reads; until the timer fires it is empty and
 * Update does nothing but call the base. After that, Update releases the assassins gradually, and
 * once all are dead and H4DES is not an enemy, it concludes the NaoMorra action and starts the
 * Embate quest.
 */
#region Using

using System.Collections.Generic;
using Futuron.Quest.History;
using Futuron.UI.Gameplay;
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.Physics3D;
using Nucleus.Physics3D.Internal;
using System.Linq;

#endregion

namespace Futuron.Quest
{
    public class AssassinsQuest : QuestBankBase
    {
        private Personage mecha;
        private ActorControl drillPress;
        private Personage reiCorvo;
        private Personage matriarca;
        private Personage juliane;
        private bool anaDialogue1;
        private bool chrowDialogue1;
        private Personage h4des;
        private List<Personage> chrows = new List<Personage>();
        private List<Personage> assassins = new List<Personage>();

        public AssassinsQuest(IQuest quest)
            : base(quest)
        {
            this.LoadPersons();
            // Matches on the character actor rather than the control key, so every CorvoVigia in
            // the scene is caught whatever its ID.
            var crows = SceneBase.Current.Controls.Values.Where(c =>
                c is Personage && (c as Personage).Character.CharacterActor == CharacterActorEnum.CorvoVigia);
            for (int j = 0; j < crows.Count(); j++)
            {
                var crow = crows.ElementAt<IControl>(j) as Personage;
                crow.AIManager.CharacterTarget = Player.Current.Character;
                crow.Character.CharacterType = CharacterTypeEnum.Enemy;
                crow.Character.CharacterTargetType = CharacterTypeEnum.Automatic;
            }

            // The callback runs when the timer built with 5 elapses. All five assassins share one
            // spawn point and start invisible with CharacterType None, so they take no part until
            // Update reveals them.
            var t = Core.Instance.EventManager.Add<TimerEvent>(new TimerEvent(5));
            t.CallEvent.Add((tEvent) =>
            {
                for (int i = 0; i < 5; i++)
                {
                    Personage assassin = new Personage(CharacterActorEnum.RoboAssassino, CharacterTypeEnum.Enemy,
                        new Vector3(1135, 373, 10295), 15000f);                    
                    assassin.Visible = false;
                    assassin.Character.CharacterType = CharacterTypeEnum.None;
                    assassins.Add(assassin);
                    SceneBase.Current.AddControl(assassin);
                }
            });
            t.Start();
        }

        /// <summary>
        /// Each character is looked up by its scene key and created only when that key is missing.
        /// A newly made ReiCorvo becomes an Npc with target tracking off, and its physics sphere
        /// and character are both moved to the same point.
        /// </summary>
        private void LoadPersons()
        {
            juliane = (SceneBase.Current["Juliane"] as Personage);

            if (!SceneBase.Current.Controls.ContainsKey("Matriarca"))
            {
                this.matriarca = SceneBase.Current.AddControl<Personage>(new Personage(CharacterActorEnum.Matriarca));
            }
            else
            {
                this.matriarca = (SceneBase.Current["Matriarca"] as Personage);
            }

            #region ReiCorvo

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

                reiCorvo.Character.CharacterType = CharacterTypeEnum.Npc;
                reiCorvo.AIManager.CharacterPhysics.Sphere.Position = new Vector3(1362, 280, 9406);
                reiCorvo.Character.Position = new Vector3(1362, 280, 9406);
                reiCorvo.AIManager.IsTrackTarget = false;
            }

            #endregion

            #region Furadeira

            if (SceneBase.Current.Controls.ContainsKey("Furadeira"))
            {
                this.drillPress = SceneBase.Current["Furadeira"] as ActorControl;
            }
            else
            {
                this.drillPress = SceneBase.Current.AddControl(new ActorControl()
                {
                    ID = "Furadeira",
                    ModelPlace = "models\\furadeira\\furadeira",
                    Position = new Vector3(1748, 227, 9458),
                    Scale = new Vector3(0.1f),
                }) as ActorControl;
            }

            #endregion

            #region H4DES

            if (SceneBase.Current.Controls.ContainsKey("H4DES"))
            {
                this.h4des = SceneBase.Current["H4DES"] as Personage;
            }
            else
            {
                // Placed relative to ReiCorvo, so the ReiCorvo block above must run first. H4DES
                // is offset by (100, 120, 800) from him and turned 180 degrees about the Y axis.
                this.h4des = SceneBase.Current.AddControl<Personage>
                    (new Personage(CharacterActorEnum.H4DES, CharacterTypeEnum.None,
                    reiCorvo.Character.Position + new Vector3(100, 120, 800), 50000f));
                this.h4des.Character.Rotation += new Vector3(0, MathHelper.ToRadians(180), 0);
                SceneBase.Current.AddControl<Personage>(h4des);
            }

            #endregion
        }

        public override void Update()
        {

            // Reveals the first living assassin in list order and makes it an enemy. When it dies,
            // the next living one is picked on a later frame, so they come one by one.
            if (assassins.Count > 0)
            {
                if (assassins.Any(a => !a.Character.IsDead))
                {
                    var controle = assassins.First(f => !f.Character.IsDead);
                    controle.Visible = true;
                    controle.Character.CharacterType = CharacterTypeEnum.Enemy;
                }
            }

            if (assassins.Count > 0)
            {
                // Once three or fewer are alive, every assassin, living or dead, is made visible
                // and an enemy. With five spawned, this happens as soon as the second one dies.
                if (assassins.Count(a => !a.Character.IsDead) <= 3)
                {
                    for (int i = 0; i < assassins.Count; i++)
                    {
                        var controle = assassins[i];
                        controle.Visible = true;
                        controle.Character.CharacterType = CharacterTypeEnum.Enemy;
                    }
                }
            }

            if (assassins.Count > 0)
            {
                // The stage ends only when no assassin is alive and H4DES is not an enemy.
                if (!assassins.Any(a => !a.Character.IsDead) && h4des.Character.CharacterType != CharacterTypeEnum.Enemy)
                {
                    QuestManager.Singleton.Quests.ActionCollection["NaoMorra"].Conclued = true;
                    QuestHelper.StartQuest(QuestManager.Singleton.Quests["Embate"]);
                }
            }          


            base.Update();
        }
    }
}
