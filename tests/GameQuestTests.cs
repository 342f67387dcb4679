using System;
using System.Linq;
using Futuron;
using Futuron.Quest;
using Futuron.Screens;
using Futuron.UI.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Nucleus;
using Nucleus.Physics3D;
using Nucleus.Physics3D.Internal;
using Nucleus.UI;
using Nucleus.UI.Controls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The quests, dialogues and map of a new game, played through the game's screens, scene and
    /// managers; what the AI and the fights would do (an arrival, a death) is set on the characters.
    /// </summary>
    [Collection("Engine")]
    public class GameQuestTests
    {
        private readonly EngineFixture fx;

        public GameQuestTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// A new game as the main menu and loading screen start it: FuturonGame's language, sound
        /// and gestures, no save yet, then the gameplay screen held by the loading screen.
        /// </summary>
        private void WithNewGame(Action<Core> action)
        {
            fx.WithCore(core =>
            {
                UIControl.SetStaticFontPlace<SpriteFont>("fonts\\nFont18");
                core.LanguageManager.DefaultCulture = "pt-br";
                core.LanguageManager.AddCulture("en-us", "language\\en-us\\futuron.nlang");
                core.LanguageManager.AddCulture("pt-br", "language\\pt-br\\futuron.nlang");
                core.LanguageManager.LoadLanguage("en-us");
                TouchPanel.EnabledGestures = GestureType.Tap | GestureType.DoubleTap | GestureType.FreeDrag;
                FuturonGame.SoundManager = new FuturonSoundManager();
                Player.Save = new SaveData();
                // The scene reader leaves the unpacked town's stream to the finalizer, which holds
                // the file from an earlier game until it runs.
                EngineFixture.CollectGarbage();
                try
                {
                    var loading = core.ControlManager.AddControl(new BaseControl());
                    loading.AddControl(new GamePlayScreen(), false).LoadContent();
                    Frames(core, 3);
                    action(core);
                }
                finally
                {
                    EngineFixture.Settle();
                    SceneBase.Current?.EndGame();
                    QuestBankManager.ActiveQuests.Clear();
                    TouchPanel.EnabledGestures = GestureType.None;
                }
            });
        }

        private static void Frames(Core core, int count, double seconds = 1 / 30.0)
        {
            for (int i = 0; i < count; i++) EngineFixture.Frame(core, seconds);
        }

        private static Personage Scene(string id)
        {
            return (Personage)SceneBase.Current.Controls[id];
        }

        private static Personage[] All(CharacterActorEnum actor)
        {
            return SceneBase.Current.Controls.Values.OfType<Personage>().Where(p => p.Character.CharacterActor == actor && !p.Character.IsDead).ToArray();
        }

        private static IQuest Quest(string id)
        {
            return Player.Current.Quests[id];
        }

        /// <summary>
        /// Starts a quest as a dialogue or a quest's end does.
        /// </summary>
        private static void Start(string id)
        {
            QuestHelper.StartQuest(QuestManager.Singleton.Quests[id]);
        }

        /// <summary>
        /// A later chapter, as a loaded save gives it: the quests before it done and on the player,
        /// with no quest class running for them, and the first quest's timed lines over.
        /// </summary>
        private static void StoryUpTo(Core core, params string[] done)
        {
            foreach (var id in done)
            {
                var quest = QuestManager.Singleton.Quests[id];
                foreach (var action in quest.Actions.Values) action.Conclued = true;
                quest.Conclued = true;
                if (!Player.Current.Quests.ContainsKey(id)) Player.Current.Quests.Add(id, quest);
            }
            Frames(core, 1);
            core.EventManager.Clear();
        }

        private static Vector3[] QuestPoints(Navstar navstar)
        {
            return navstar.PointsMap.Controls.Values.OfType<NavstarPoint>().Where(p => p.PointType == NavstarPointType.Quest).Select(p => p.Position).ToArray();
        }

        /// <summary>
        /// The player's sphere at the place, and the quest's trigger there hit as the physics'
        /// sphere-box solver hits it, unless the physics already did with another character.
        /// </summary>
        private static void Touch(Core core, Vector3 place, Vector3 trigger)
        {
            var sphere = Player.Current.Physics.Sphere;
            sphere.Position = place;
            Frames(core, 3);
            var box = (CollisionBBox)core.PhysicsManager3D.ObjectManager.Objects.Values.SingleOrDefault(o => o.ObjectType == PhysicObjectType.Trigger && o.Position == trigger);
            if (box != null && box.Intersects(sphere.Sphere))
                box.Collided(sphere);
            Frames(core, 1);
        }

        /// <summary>
        /// Taps the dialogue box until the talk ends, answering each response screen with its
        /// first answer; returns the lines and answers seen.
        /// </summary>
        private static string Talk(Core core)
        {
            var ui = GameplayUIs.Current;
            string seen = "";
            for (int i = 0; i < 30 && (ui.DialogBox.Visible || ui.DialogBoxResponse.Visible); i++)
            {
                bool answer = ui.DialogBoxResponse.Visible;
                seen += answer ? "> " + ui.DialogBoxResponse.ResponseList[0].Text + " " : ui.DialogBox.TextItem.Text.Trim() + " ";
                EngineFixture.Tap(core, answer ? new Vector2(400, 100) : new Vector2(400, 420));
            }
            return seen.Trim();
        }

        [Fact]
        public void ANewGameShowsTheFirstQuestAndATalkAdvancesTheNext()
        {
            WithNewGame(core =>
            {
                var sinais = Quest("Sinais");
                Assert.True(sinais.IsActive);
                Assert.IsType<SignsQuest>(QuestBankManager.ActiveQuests["Sinais"]);
                var way = new Vector3(-8520, 767, 10548);
                Assert.Equal(new[] { way }, QuestPoints(GameplayUIs.Current.Navstar));

                // Back opens the menu: the quests screen lists the quest, the map shows its point.
                EngineFixture.SetKeys(Keys.Escape);
                Frames(core, 2);
                EngineFixture.SetKeys();
                EngineFixture.Tap(core, new Vector2(350, 60));
                var list = (ListBoxControl)MenuControl.Current["QuestScreen"]["QuestList"];
                Assert.Equal(new object[] { sinais }, list.Items.Select(i => i.Value));
                Assert.Contains("quest1title", list.Items.Single().Text.Replace("\n", ""));
                EngineFixture.Tap(core, new Vector2(590, 60));
                Assert.Equal(new[] { way }, QuestPoints(((MapScreenControl)MenuControl.Current["MapScreen"]).Navstar));
                EngineFixture.Tap(core, new Vector2(710, 60));
                EngineFixture.Tap(core, new Vector2(268, 332));
                Assert.False(MenuControl.Current.Visible);

                // Ten seconds in, Juliane talks, with her portrait, and waits for the answer.
                Frames(core, 21, 0.5);
                Assert.Equal("Juliane", GameplayUIs.Current.DialogBox.Display.Text);
                Assert.Same(GameplayUIs.Current.CharacterTarget, GameplayUIs.Current.DialogBox.Display.Picture.BackgroundTexture);
                Assert.Equal("ana.fala1 > ana.response1", Talk(core));

                // The way's trigger (once: the new game's restart of the quest left no second one),
                // then the Ebanos' fall: Juliane's line starts Desconfianca, pointed at the mechanic.
                Touch(core, new Vector3(-8629, 900, 10474), new Vector3(-8629, 800, 10474));
                Assert.Equal("ana.fala3", Talk(core));
                Assert.Equal(3, All(CharacterActorEnum.Ebano).Length);
                // One sphere a character, the player's and the scene's, the Ebanos' too.
                Assert.Equal(SceneBase.Current.Controls.Values.OfType<Personage>().Count() + 1, core.PhysicsManager3D.ObjectManager.Objects.Values.OfType<CollisionSphere>().Count());
                foreach (var ebano in All(CharacterActorEnum.Ebano)) ebano.Character.IsDead = true;
                Frames(core, 2);
                Assert.Equal("ana.fala4", Talk(core));
                Assert.True(sinais.Conclued);
                Assert.True(Quest("Desconfianca").IsActive);
                Frames(core, 1);
                Assert.Equal(new[] { new Vector3(1174, 296, -7191) }, QuestPoints(GameplayUIs.Current.Navstar));

                // Out of the fight, near the mechanic, a double tap on him opens his talk with his
                // portrait; its answers lead to Juliane's line, which ends Desconfianca and starts
                // the Matriarca's.
                Player.Current.Physics.Sphere.Position = new Vector3(1174, 400, -6700);
                Frames(core, 12, 0.5);
                Assert.False(Player.Current.Fighting);
                Scene("Mecanico").Character.Click(true);
                Frames(core, 1);
                Assert.Equal("mecanic.name", GameplayUIs.Current.DialogBox.Display.Text);
                Assert.Equal("mecanic.fala1 > mecanic.response1 mecanic.fala2 > mecanic.response2 mecanic.fala3 > mecanic.response3 mecanic.fala4 ana.fala8", Talk(core));
                Assert.True(Quest("Desconfianca").Conclued);
                Assert.True(Quest("Desconfianca").Actions["Moradia"].Conclued);
                Assert.True(Quest("Matriarca").IsActive);
                Frames(core, 1);
                Assert.Equal(new[] { new Vector3(2949.406f, 400, 8194.253f) }, QuestPoints(GameplayUIs.Current.Navstar));
                Assert.Equal("quests.questmatriarcaAction0", GameplayUIs.Current.Navstar.PointsMap.Controls.Values.OfType<NavstarPoint>().Single(p => p.PointType == NavstarPointType.Quest).Description);
            });
        }

        [Fact]
        public void JuliansTimedLinesComeTenSecondsInAndTenSecondsAfterTheFirstEnds()
        {
            WithNewGame(core =>
            {
                var box = GameplayUIs.Current.DialogBox;
                Frames(core, 19, 0.5);
                Assert.False(box.Visible);
                Frames(core, 2, 0.5);
                Assert.False(Player.Current.Input.Enabled);
                Assert.Equal("ana.fala1 > ana.response1", Talk(core));
                Assert.True(Player.Current.Input.Enabled);
                Frames(core, 19, 0.5);
                Assert.False(box.Visible);
                Frames(core, 2, 0.5);
                Assert.Equal("ana.fala2", Talk(core));
                Frames(core, 30, 0.5);
                Assert.False(box.Visible);
            });
        }

        [Fact]
        public void ALineLeadingToAnUnknownTextEndsTheTalkAndGivesControlBack()
        {
            WithNewGame(core =>
            {
                GameplayUIs.AddDialogue(new Futuron.Quest.History.DialogueText { Text = "lost", NextTextID = "nowhere" });
                Frames(core, 1);
                Assert.False(Player.Current.Input.Enabled);
                Assert.Equal("lost", Talk(core));
                Assert.True(Player.Current.Input.Enabled);
                Assert.True(Player.Current.Physics.Enabled);
            });
        }

        [Fact]
        public void ThePriestStartsTheSiegeWhichEndsWhenTheCrowsDieAndTheCrowKingWins()
        {
            WithNewGame(core =>
            {
                StoryUpTo(core, "Sinais");
                Start("Desconfianca");
                Start("Matriarca");
                Player.Current.Physics.Sphere.Position = new Vector3(900, 400, 10300);
                Frames(core, 3);
                Scene("SacerdoteSamio").Character.Click(true);
                Assert.Equal("sacerdote.fala1 > sacerdote.response1 sacerdote.fala2 > sacerdote.response3 sacerdote.fala3", Talk(core));
                Assert.True(Quest("Desconfianca").Actions["Moradia"].Conclued);
                Assert.False(Quest("Matriarca").IsActive);
                Assert.IsType<SiegeOfCrowsQuest>(QuestBankManager.ActiveQuests["Cerco"]);
                Assert.True(Player.Current.OnCutScene);

                // The crow king reaches the player and talks; then his three crows attack.
                var king = Scene("ReiCorvo");
                king.AIManager.TrackTargetConclued = true;
                Frames(core, 1);
                Assert.Equal("reicorvo.fala1", Talk(core));
                Assert.False(Player.Current.OnCutScene);
                var crows = All(CharacterActorEnum.CorvoVigia);
                Assert.Equal(new[] { CharacterTypeEnum.Enemy, CharacterTypeEnum.Enemy, CharacterTypeEnum.Enemy }, crows.Select(c => c.Character.CharacterType));

                // Losing half the life counts only once the crows are down and the king fights.
                Player.Current.Character.Attributes.HP = 40;
                Frames(core, 2);
                Assert.False(Quest("Cerco").Actions["ReiCorvo"].Conclued);
                foreach (var crow in crows) crow.Character.IsDead = true;
                Frames(core, 2);
                Assert.True(Quest("Cerco").Actions["Gangue"].Conclued);
                Assert.True(Quest("Cerco").Actions["ReiCorvo"].Conclued);
                Assert.Equal("reicorvo.fala2", Talk(core));
                Assert.True(king.Character.IsDead);
                Frames(core, 1);
                Assert.True(Quest("Cerco").Conclued);
                Assert.IsType<CageQuest>(QuestBankManager.ActiveQuests["Despertar"]);
            });
        }

        [Fact]
        public void TheCageOpensOnJulianesAnswerAndFreedomEndsWhenTheCrowKingHasFled()
        {
            WithNewGame(core =>
            {
                StoryUpTo(core, "Sinais", "Desconfianca", "Cerco");
                Start("Despertar");
                Assert.False(Player.Current.CanMove);
                Scene("Juliane").Character.Click(true);
                Assert.Equal("ana.fala9 > ana.response4 ana.fala10 > ana.response2", Talk(core));
                Assert.True(Quest("Despertar").Actions["Gaiola"].Conclued);
                Assert.IsType<FreedomQuest>(QuestBankManager.ActiveQuests["Liberdade"]);

                // The cage swings open, then its guard attacks; his death ends the quest.
                for (int i = 0; i < 200 && !Player.Current.CanMove; i++) Frames(core, 1, 0.25);
                Assert.True(Player.Current.CanMove);
                var guard = All(CharacterActorEnum.CorvoVigia).Single(c => c.Character.CharacterType == CharacterTypeEnum.Enemy);
                Assert.False(Quest("Despertar").Conclued);
                guard.Character.IsDead = true;
                Frames(core, 2);
                Assert.True(Quest("Despertar").Conclued);

                // The mechanic's trigger: his talk hands over to the crow king's talk with Juliane,
                // whose last line sends the king off; his arrival ends Liberdade.
                Assert.Equal("", Talk(core));
                Touch(core, new Vector3(1833, 800, -7600), new Vector3(1833, 728, -8047));
                Assert.Equal("mecanic.fala5 > mecanic.response4 mecanic.fala6 reicorvo.fala3 ana.fala12 reicorvo.fala4 ana.fala13 reicorvo.fala6 ana.fala14 reicorvo.fala7 ana.fala15 reicorvo.fala8 ana.fala16 reicorvo.fala10", Talk(core));
                var king = Scene("ReiCorvo");
                Assert.Equal(new BoundingSphere(new Vector3(3222, 217, 10463), 300), king.AIManager.TrackTarget);
                Frames(core, 2);
                Assert.False(Quest("Liberdade").Conclued);
                king.AIManager.TrackTargetConclued = true;
                Frames(core, 2);
                Assert.True(Quest("Liberdade").Conclued);
                Assert.Same(Player.Current.Camera, core.CameraManager.Camera3D);
                Assert.IsType<GiantBrawlQuest>(QuestBankManager.ActiveQuests["BrigaDeGigantes"]);
            });
        }

        [Fact]
        public void TheGiantBrawlLeadsThroughTheAssassinsAndTheLastFightsToTheChaptersEnd()
        {
            WithNewGame(core =>
            {
                StoryUpTo(core, "Sinais", "Desconfianca", "Cerco", "Despertar", "Liberdade");
                Start("BrigaDeGigantes");
                Player.Current.Quests.Add("Matriarca", QuestManager.Singleton.Quests["Matriarca"]);
                var brawl = Quest("BrigaDeGigantes");

                // The quests screen selects the active quest, though an inactive one follows it,
                // and shows its steps, title and description.
                EngineFixture.SetKeys(Keys.Escape);
                Frames(core, 2);
                EngineFixture.SetKeys();
                EngineFixture.Tap(core, new Vector2(350, 60));
                var quests = MenuControl.Current["QuestScreen"];
                Assert.Same(brawl, ((ListBoxControl)quests["QuestList"]).SelectedItem?.Value);
                Assert.Equal(brawl.Actions.Count, ((ListBoxControl)quests["ActionList"]).Items.Count());
                Assert.Equal((brawl.QuestName, brawl.Description), (((LabelControl)quests["TitleTextControl"]).Text, ((TextControl)quests["DescriptionTextControl"]).Text));
                EngineFixture.Tap(core, new Vector2(710, 60));
                EngineFixture.Tap(core, new Vector2(268, 332));

                // A tap on the mech puts the player in it.
                Scene("Mecha").Character.Click(true);
                Talk(core);
                Assert.Equal("Mecha", Player.Current.Character.ID);
                Assert.True(brawl.Actions["Mecha"].Conclued);

                // Near Juliane her talk starts; the answer sends the crow king's line, which frees
                // the others and starts the assassins.
                Touch(core, new Vector3(2248, 400, 9958), new Vector3(2248, 307, 9758));
                Assert.Equal("ana.fala18 > ana.response7 reicorvo.fala11", Talk(core));
                Assert.True(brawl.Conclued);
                Assert.IsType<AssassinsQuest>(QuestBankManager.ActiveQuests["Assassinos"]);

                // Five seconds on, five assassins come one by one; the last one's fall starts the
                // fight with H4-DES, after the crow king's line.
                Frames(core, 11, 0.5);
                var assassins = All(CharacterActorEnum.RoboAssassino);
                Assert.Equal(new[] { true, false, false, false, false }, assassins.Select(a => a.Visible));
                foreach (var assassin in assassins.Take(2)) assassin.Character.IsDead = true;
                Frames(core, 2);
                Assert.All(assassins, a => Assert.True(a.Visible));
                foreach (var assassin in assassins) assassin.Character.IsDead = true;
                Frames(core, 2);
                Assert.True(Quest("Assassinos").Conclued);
                Assert.Equal("reicorvo.fala12", Talk(core));
                var h4des = Scene("H4DES");
                Assert.Equal(CharacterTypeEnum.Enemy, h4des.Character.CharacterType);
                h4des.Character.IsDead = true;
                Frames(core, 2);
                Assert.True(Quest("Embate").Conclued);

                // The crow king's last talk ends his quest; a second later the chapter's end (no
                // steps: done at once), and ten seconds on Deise's closing talk.
                Frames(core, 3, 0.5);
                Assert.Equal("reicorvo.fala13 > reicorvo.response1 reicorvo.fala14", Talk(core));
                Frames(core, 3, 0.5);
                Assert.True(Quest("ReiCorvo").Conclued);
                Assert.True(Quest("Lar").Conclued);
                Frames(core, 24, 0.5);
                Assert.Equal("Otto", Player.Current.Character.ID);
                // The others stand on a round ring of 500 around him; Juliane follows her target.
                Assert.All(SceneBase.Current.Controls.Values.OfType<Personage>().Where(p => p.Character.ID != "Juliane"),
                    p => Assert.InRange(EngineFixture.Flat(p.AIManager.CharacterPhysics.Sphere.Position, Player.Current.Character.Position), 490, 510));
                Assert.Equal("deise.dialogoFinal mecanic.dialogoFinal matriarca.dialogoFinal", Talk(core));
                Assert.True(Quest("Matriarca").Conclued);
            });
        }

        [Fact]
        public void TheChaptersEndHidesAnEnemyLeftInTheScene()
        {
            WithNewGame(core =>
            {
                StoryUpTo(core, "Sinais", "Desconfianca", "Cerco", "Despertar", "Liberdade", "BrigaDeGigantes", "Assassinos", "Embate", "ReiCorvo");
                var assassin = SceneBase.Current.AddControl(new Personage(CharacterActorEnum.RoboAssassino, CharacterTypeEnum.Enemy, new Vector3(1528, 280, -9000), 5000));
                Start("Lar");
                Frames(core, 22, 0.5);
                Assert.True(Quest("Lar").Conclued);
                Assert.True(assassin.Character.IsDead);
                Assert.False(assassin.Character.Visible);
            });
        }
    }
}
