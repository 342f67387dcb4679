/*
 * Sets up the opening walk with Juliane and its first fight. Construction drops the player at a
 * start point, places Juliane near the player and makes her follow them, and arms a trigger box
 * further along the way. The first Update creates two timers: the first plays Juliane's first
 * current line, and the end of that text starts the second timer, which plays her second line.
 * Entering the trigger plays the third line, spawns three Ebano enemies and concludes the Caminho
 * action. Once all the Ebanos are dead, Update concludes Ebanos and shows the first entry of her
 * then-current dialogue.
 */
#region Using

using Futuron.Quest.History;
using Nucleus;
using Nucleus.Physics3D;
using Microsoft.Xna.Framework;
using Futuron.UI.Gameplay;
using Nucleus.UI;
using Nucleus.Physics3D.Internal;
using System.Linq;
using System.Collections.Generic;

#endregion

namespace Futuron.Quest
{
    public class SignsQuest : QuestBankBase
    {
        private TimerEvent dialog1;
        private TimerEvent dialog2;
        private TimerEvent dialog3;
        private Personage julianePersonage;
        private List<Personage> ebanos = new List<Personage>();
        private CollisionBBox qCol;

        public string QuestID = "";

        public SignsQuest(IQuest quest) : base(quest)
        {           

            // The player's sphere and position are lifted by twice the sphere radius above the
            // given point; for example, radius 50 gives Y 3590.
            Player.Current.Physics.Sphere.Position = new Vector3(-19387.00f, 3490f, 10346.00f) + 
                new Vector3(0, Player.Current.Physics.Sphere.Sphere.Radius * 2 , 0);
            Player.Current.Position = new Vector3(-19387.00f, 3490f, 10346.00f) +
                new Vector3(0, Player.Current.Physics.Sphere.Sphere.Radius * 2 , 0);

            // EventRepeat is 1, and the handler resets ExecCount to 0 for non-player hits, so one
            // run is left for the player.
            qCol = new CollisionBBox();
            qCol.ObjectType = PhysicObjectType.Trigger;
            qCol.EventRepeat = 1;
            qCol.Position = new Vector3(-8629, 800f, 10474f);
            qCol.Scale = Vector3.One * 4000.0f;
            qCol.OnCollision += new SetIPhysicObject3D(Quest1Action3_Ebanos_OnCollision);
            Core.Instance.PhysicsManager3D.AddObject(qCol);

            if (!SceneBase.Current.Controls.ContainsKey("Juliane"))
            {
                this.julianePersonage = SceneBase.Current.AddControl<Personage>(new Personage(CharacterActorEnum.Juliane));
            }
            else
            {
                this.julianePersonage = (SceneBase.Current["Juliane"] as Personage);
            }

            this.julianePersonage.AIManager.CharacterBrain.FarPlaneDistance = 50000;
            this.julianePersonage.AIManager.TargetDistance = 180f;

            // Set after the player is moved, because Juliane is placed 800 units off on X and Z
            // from the player's new sphere position.
            this.julianePersonage.AIManager.CharacterPhysics.Sphere.Position = 
                Player.Current.Physics.Sphere.Position + new Vector3(800, 0, 800);

            this.julianePersonage.AIManager.CharacterTarget = Player.Current.Character;

            this.julianePersonage.AIManager.MaxDistance = 730f;
        }

        private void Quest1Action1_Dialogue1(TimerEvent nevent)
        {
            IPerson person = DialogueManager.Singleton.Persons.GetByName("Juliane");
            var dialogTexts = QuestHelper.CurrentDialogue(person);
            if (dialogTexts.Count > 0)
            {
                DialogueText text = dialogTexts.ElementAt<KeyValuePair<string, DialogueText>>(0).Value;
                GameplayUIs.AddDialogue(text, true);
                // dialog2 starts only when the dialog box finishes a text after this line is
                // shown, so the second line waits for the first. If Juliane has no current lines,
                // neither plays.
                GameplayUIs.Current.DialogBox.EndTextSimpleEvent.Add(this.dialog2.Start);
            }
        }

        private void Quest1Action1_Dialogue2(TimerEvent obj)
        {
            IPerson person = DialogueManager.Singleton.Persons.GetByName("Juliane");
            var dialogTexts = QuestHelper.CurrentDialogue(person);
            // Index 1 of the current dialogue collection, shown only when it holds at least two
            // entries.
            if (dialogTexts.Count > 1)
            {
                DialogueText text = dialogTexts.ElementAt<KeyValuePair<string, DialogueText>>(1).Value;
                GameplayUIs.AddDialogue(text, true);
            }
        }

        private void Quest1Action3_Ebanos_OnCollision(IPhysicObject3D obj)
        {
            // The way is the player's: another character's sphere in the zone gives its hit back.
            if (obj != Player.Current.Physics.Sphere)
            {
                qCol.ExecCount = 0;
                return;
            }
            IPerson person = DialogueManager.Singleton.Persons.GetByName("Juliane");
            var dialogTexts = QuestHelper.CurrentDialogue(person);
            // The third entry, if present, is shown on reaching the zone.
            if (dialogTexts.Count > 2)
            {
                DialogueText text = dialogTexts.ElementAt<KeyValuePair<string, DialogueText>>(2).Value;
                GameplayUIs.AddDialogue(text, true);
            }

            // Three Ebano enemies side by side: j = 0, 1, 2 gives X -7307, -7207, -7107, Z 10250,
            // 10350, 10450 and speeds 150, 200, 250.
            for (int j = 0; j < 3; j++)
            {
                Personage ebano = new Personage(CharacterActorEnum.Ebano, CharacterTypeEnum.Enemy,
                    new Vector3(-7307f + j * 100, 515f, 10250f + j * 100), 5000);
                ebano.AIManager.CharacterTarget = Player.Current.Character;
                ebano.Character.MoveSpeed = 150 + j * 50;
                ebanos.Add(SceneBase.Current.AddControl<Personage>(ebano));
            }

            quest.Actions["Caminho"].Conclued = true;
        }

        public override void Update()
        {
            // Does nothing until the trigger has spawned the Ebanos. After that, once none is
            // alive, it marks Ebanos concluded and shows the first entry of Juliane's current
            // dialogue.
            if (ebanos.Count > 0)
            {
                var anyAlive = ebanos.Any(e => !e.Character.IsDead);
                if (!anyAlive)
                {
                    quest.Actions["Ebanos"].Conclued = true;
                    IPerson person = DialogueManager.Singleton.Persons.GetByName("Juliane");
                    var dialogTexts = QuestHelper.CurrentDialogue(person);
                    if (dialogTexts.Count > 0)
                    {
                        DialogueText text = dialogTexts.ElementAt<KeyValuePair<string, DialogueText>>(0).Value;
                        GameplayUIs.AddDialogue(text, true);
                    }
                }
            }

            // The timers are made on the first Update only. dialog2 is created here too, so it
            // exists before dialog1's callback, running once its 10 elapse, hooks dialog2's Start.
            if (dialog1 == null)
            {
                this.dialog1 = Core.Instance.EventManager.Add<TimerEvent>(new TimerEvent(10f));
                this.dialog1.CallEvent.Add(Quest1Action1_Dialogue1);
                this.dialog1.Start();

                this.dialog2 = Core.Instance.EventManager.Add<TimerEvent>(new TimerEvent(10f));
                this.dialog2.CallEvent.Add(Quest1Action1_Dialogue2);
            }

            base.Update();
        }
    }
}
