/*
 * Sets up the scene for the H4DES quest and watches for its end. The constructor calls
 * LoadPersons, which finds or creates the needed characters in SceneBase.Current, places ReiCorvo
 * and H4DES, and registers ChrowDialogueEndText on the dialog box. When that dialogue ends,
 * ReiCorvo is hidden and H4DES becomes an enemy. Update then waits for H4DES to die while ReiCorvo
 * is hidden, marks the H4-Des action concluded and starts the ReiCorvo quest.
 */
using Nucleus;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Futuron.Quest.History;
using System.Collections.Generic;
using Futuron.UI.Gameplay;
using Nucleus.Physics3D;

namespace Futuron.Quest
{
    public class H4DESQuest : QuestBankBase
    {
        #region Fields
        private Personage mecha;
        private ActorControl drillPress;
        private Personage reiCorvo;
        private Personage matriarca;
        private Personage juliane;
        private Personage h4des;

        private bool anaDialogue1;
        private bool chrowDialogue1;

        private List<Personage> chrows = new List<Personage>();
        private List<Personage> assassins = new List<Personage>();
        #endregion

        #region Ctor
        public H4DESQuest(IQuest quest)
            : base(quest)
        {
            LoadPersons();
        }
        #endregion

        #region Methods

        void LoadPersons()
        {
            juliane = SceneBase.Current["Juliane"] as Personage;

            // Each character is reused by its scene key when present and otherwise created and
            // added, so the quest can load into a scene that already contains them.
            if (!SceneBase.Current.Controls.ContainsKey("Matriarca"))
            {
                matriarca = SceneBase.Current.AddControl<Personage>(new Personage(CharacterActorEnum.Matriarca));
            }
            else
            {
                matriarca = SceneBase.Current["Matriarca"] as Personage;
            }

            if (SceneBase.Current.Controls.ContainsKey("Furadeira"))
            {
                drillPress = SceneBase.Current["Furadeira"] as ActorControl;
            }
            else
            {
                // When created here, the drill's ID is the same key that is looked up above.
                drillPress = SceneBase.Current.AddControl<ActorControl>(new ActorControl
                        {
                            ID = "Furadeira",
                            ModelPlace = "models\\furadeira\\furadeira",
                            Position = new Vector3(1748, 227, 9458),
                            Scale = new Vector3(0.1f)
                        });
            }

            if (SceneBase.Current.Controls.ContainsKey("ReiCorvo"))
            {
                reiCorvo = SceneBase.Current["ReiCorvo"] as Personage;
                // A reused ReiCorvo may have been hidden and disabled by an earlier
                // ChrowDialogueEndText, so it is shown and enabled again.
                reiCorvo.Visible = true;
                reiCorvo.Enabled = true;
            }
            else
            {
                reiCorvo = new Personage(CharacterActorEnum.ReiCorvo);
                SceneBase.Current.AddControl<Personage>(reiCorvo);
            }

            // The physics sphere and the character each hold their own position, so both are given
            // the same point.
            reiCorvo.AIManager.CharacterPhysics.Sphere.Position = new Vector3(1362, 280, 9406);
            reiCorvo.Character.Position = new Vector3(1362, 280, 9406);
            reiCorvo.Character.CharacterType = CharacterTypeEnum.Npc;

            if (SceneBase.Current.Controls.ContainsKey("H4DES"))
            {
                // Inimigo está com posição defeituosa na Fase.
                h4des = SceneBase.Current["H4DES"] as Personage;

                // Realocando inimigo em posição sem comprometimento.
                h4des.Character.Position = reiCorvo.Character.Position + new Vector3(100, 120, 800);
                // H4DES is offset by (100, 120, 800) from ReiCorvo; from the position set above,
                // that is (1462, 400, 10206).
                h4des.AIManager.CharacterPhysics.Sphere.Position = reiCorvo.Character.Position + new Vector3(100, 120, 800);
                // Matches the 50000 passed to the constructor in the else branch, so both paths
                // give the same far plane distance.
                h4des.AIManager.CharacterBrain.FarPlaneDistance = 50000;
                // Adds a half turn (π radians) about the Y axis to whatever rotation H4DES already
                // has.
                h4des.Character.Rotation += new Vector3(0, MathHelper.ToRadians(180), 0);
                h4des.Visible = true;
                h4des.Enabled = true;
            }
            else
            {
                // A newly created H4DES starts as CharacterTypeEnum.None and only becomes an enemy
                // in ChrowDialogueEndText.
                h4des = SceneBase.Current.AddControl<Personage>(new Personage("H4DES", CharacterActorEnum.H4DES, CharacterTypeEnum.None,
                    reiCorvo.Character.Position + new Vector3(100, 120, 800), 50000));
                h4des.Character.Rotation += new Vector3(0, MathHelper.ToRadians(180), 0);
                SceneBase.Current.AddControl<Personage>(h4des);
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
                SceneBase.Current.AddControl<Personage>(reiCorvo);
            }

            Player.Current.Fighting = false;
            reiCorvo.Character.Click(true);
            // The handler removes itself when it runs, so it reacts only to the first dialogue
            // end.
            GameplayUIs.Current.DialogBox.EndTextSimpleEvent.Add(ChrowDialogueEndText);
        }

        public void ChrowDialogueEndText()
        {
            reiCorvo.Visible = false;
            reiCorvo.Enabled = false;
            GameplayUIs.Current.DialogBox.EndTextSimpleEvent.Remove(ChrowDialogueEndText);
            // H4DES is made an enemy only here, after the dialogue has ended.
            h4des.Character.CharacterType = CharacterTypeEnum.Enemy;
            h4des.Character.CharacterTargetType = CharacterTypeEnum.Automatic;
        }

        public override void Update()
        {
            // Only ChrowDialogueEndText hides ReiCorvo in this quest, so the dialogue must have
            // ended before the death of H4DES counts.
            if (!reiCorvo.Visible && h4des.Character.IsDead)
            {
                QuestManager.Singleton.Quests.ActionCollection["H4-Des"].Conclued = true;
                QuestHelper.StartQuest(QuestManager.Singleton.Quests["ReiCorvo"]);
            }
            base.Update();
        }
        #endregion
    }
}
