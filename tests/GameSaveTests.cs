using System.Linq;
using Futuron;
using Futuron.Quest;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Nucleus;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Saving and loading a game from the program's start: the in-game menu's Save (SavingOverlay,
    /// SaveData.NewSave, SaveFile.Save of savefile.futuron) and Load, the main menu's Load game,
    /// New game with and without saves, SaveData.LoadSave.
    /// </summary>
    [Collection("Engine")]
    public class GameSaveTests
    {
        private readonly EngineFixture fx;

        public GameSaveTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void AWalkedToPlaceTheAttributesAndTheQuestsComeBackAfterAnInGameLoadAndAfterARestart()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Menu(fx);
                GameRun.NewGame(game);

                // Sinais unfinished: on load it starts again and puts Otto back at its start.
                var start = Player.Current.Physics.Sphere.Position;
                Walk(game);
                Assert.True(EngineFixture.Flat(start, Player.Current.Physics.Sphere.Position) > 100);
                Save(game);

                // The in-game menu: a press on Load moved off it does nothing. After a load, Load
                // with no row chosen loads nothing and keeps the menu. Its Back and Resume close it.
                game.Back();
                var load = TestGame.Button(MenuControl.Current, TestGame.Text("optionsui", "carregar"));
                EngineFixture.Touch(TouchLocationState.Pressed, load.Bounds.Center.ToVector2());
                game.Step();
                game.Step();
                EngineFixture.Touch(TouchLocationState.Moved, new Vector2(400, 470));
                game.Step();
                EngineFixture.Touch(TouchLocationState.Released, new Vector2(400, 470));
                game.Step();
                game.Step();
                Assert.False(MenuControl.Current.LoadGameScreen.Visible);
                game.Tap(TestGame.Button(MenuControl.Current, TestGame.Text("optionsui", "resume")));
                Load(game);
                Assert.True(EngineFixture.Flat(start, Player.Current.Physics.Sphere.Position) < 1);
                game.Back();
                game.Tap(load);
                var saves = MenuControl.Current.LoadGameScreen.LoadGame;
                game.Tap(saves.Loadbutton);
                Assert.Equal((true, true), (MenuControl.Current.Visible, MenuControl.Current.LoadGameScreen.Visible));
                game.Tap(saves.Backbutton);
                game.Tap(TestGame.Button(MenuControl.Current, TestGame.Text("optionsui", "resume")));

                // Sinais done, as its fight leaves it, Despertar done, Desconfianca begun; the
                // attributes raised; Otto walked away again.
                var player = Player.Current;
                player.Character.Attributes.ChangeLevel(3);
                player.Character.Attributes.For = 5;
                player.Character.Attributes.HP = 50;
                foreach (var action in player.Quests["Sinais"].Actions.Values) action.Conclued = true;
                player.Quests["Sinais"].Conclued = true;
                var despertar = QuestManager.Singleton.Quests["Despertar"];
                despertar.Conclued = true;
                player.Quests.Add(despertar.ID, despertar);
                QuestHelper.StartQuest(QuestManager.Singleton.Quests["Desconfianca"]);
                Walk(game);
                Save(game);
                // Saved after a load, Otto is not his own companion.
                Assert.Null(Player.Save.CurrentSave.TagPlayerAttributes);
                var place = Player.Save.CurrentSave.PlayerPosition;
                Assert.True(EngineFixture.Flat(start, place) > 100);

                // The in-game Load: the place, and the cages, as the save holds Despertar. Then the
                // cages moved, saved.
                Load(game);
                AssertRestored(place);
                var cages = ((ActorControl)SceneBase.Current.Controls["Cages"]).Position + new Vector3(100, 0, 0);
                ((ActorControl)SceneBase.Current.Controls["Cages"]).Position = cages;
                Save(game);

                // A restart: the main menu's Load game lists the file's saves, newest first.
                game = GameRun.Start(fx);
                game.Back();
                game.Back();
                game.Tap(TestGame.Button(TestGame.Screen<MainMenuScreen>(), TestGame.Text("menus", "loadgame")));
                var list = TestGame.Field<LoadGameControl>(TestGame.Screen<LoadGameScreen>(), "loadGame");
                Assert.Equal(new[] { "04", "03", "02", "01" }, list.SceneStatesListBox.Items.Select(r => r.Text.Substring(0, 2)));
                game.Tap(list.SceneStatesListBox.Items.First());
                game.Tap(list.Loadbutton);
                GameRun.Play(game);
                AssertRestored(place);
                // The save format has no items: the character has his starting ones.
                Assert.Equal(new[] { "HP Syringe (30)", "HP Syringe (30)", "HP Syringe (30)", "Stick (2)" }, Player.Current.Character.Items.Select(i => i.Name));
                Assert.Equal(cages, ((ActorControl)SceneBase.Current.Controls["Cages"]).Position);
            });
        }

        [Fact]
        public void NewGameStartsTheFirstQuestWithoutSavesAndWithSavesLoadsTheLastEntry()
        {
            GameRun.Run(fx, () =>
            {
                // No saves: the scene starts the first quest and makes the first save, kept in
                // memory until the player saves.
                var game = GameRun.Menu(fx);
                GameRun.NewGame(game);
                Assert.Equal(new[] { "Sinais" }, Player.Current.Quests.Keys);
                Assert.Equal(new[] { "Sinais" }, QuestBankManager.ActiveQuests.Keys);
                Assert.Same(Player.Save.CurrentSave, Player.Save.Saves.Single());
                Assert.Empty(SaveFile.Load<SaveData>(GameRun.SavePath).Saves);

                // Saves: the last entry, the oldest (NewSave puts the newest first), is loaded.
                game = GameRun.Start(fx, () => SaveFile.Save(File(Saved(4, new Vector3(-17000, 3492, 9900)), Saved(2, new Vector3(-18000, 3492, 9900))), GameRun.SavePath));
                game.Back();
                game.Back();
                GameRun.NewGame(game);
                Assert.Same(Player.Save.Saves[1], Player.Save.CurrentSave);
                Assert.Equal(2, Player.Current.Character.Attributes.Lvl);
                Assert.InRange(Vector3.Distance(new Vector3(-18000, 3492, 9900), Player.Current.Physics.Sphere.Position), 0, 1);
            });
        }

        [Fact]
        public void ASaveRestoresItsCompanionButOneOfLevelZeroOrLessOnlyTheCharacterAndPosition()
        {
            GameRun.Run(fx, () =>
            {
                GameRun.NewGame(GameRun.Menu(fx));
                var save = Saved(0, new Vector3(-17000, 3492, 9900));
                save.PlayerAttributes.For = 9;
                save.TagPlayerAttributes = new SavePlayerAttributesData { Lvl = 5 };
                save.SceneData.SceneObjects.Add(new ObjectSceneData { ID = "Ana", SceneName = SceneBase.Current.ID, Translation = new Vector3(1, 2, 3) });
                Player.Save.CurrentSave = save;
                Player.Save.LoadSave();

                Assert.Equal(new Vector3(-17000, 3492, 9900), Player.Current.Physics.Sphere.Position);
                Assert.Equal(1, Player.Current.Character.Attributes.For);
                Assert.Empty(Player.Current.Quests);
                Assert.Null(Player.Current.Character.Tag);
                Assert.NotEqual(new Vector3(1, 2, 3), ((Personage)SceneBase.Current.Controls["Ana"]).AIManager.CharacterPhysics.Sphere.Position);

                // Saved in the Mecha, a level of 1: Otto, with the saved attributes, is the
                // companion the Mecha's Tag holds, the one the chapter's end swaps back to.
                save = Saved(1, new Vector3(-17000, 3492, 9900));
                save.ID = "Mecha";
                save.CharacterActor = CharacterActorEnum.Mecha;
                save.TagCharacterActor = CharacterActorEnum.Otto;
                save.TagPlayerAttributes = new SavePlayerAttributesData { Lvl = 5 };
                Player.Save.CurrentSave = save;
                Player.Save.LoadSave();
                Assert.Equal("Mecha", Player.Current.Character.ID);
                var otto = (Character)Player.Current.Character.Tag;
                Assert.Equal((CharacterActorEnum.Otto, 5f), (otto.CharacterActor, otto.Attributes.Lvl));
            });
        }

        /// <summary>
        /// After a load and some frames of the scene: Otto where he was saved, his attributes and
        /// the quests of the save.
        /// </summary>
        private static void AssertRestored(Vector3 place)
        {
            var player = Player.Current;
            Assert.True(EngineFixture.Flat(place, player.Physics.Sphere.Position) < 1);
            Assert.Equal(3, player.Character.Attributes.Lvl);
            Assert.Equal(5, player.Character.Attributes.For);
            Assert.Equal(50, player.Character.Attributes.HP);
            Assert.Equal(new[] { "Sinais", "Despertar", "Desconfianca" }, player.Quests.Keys);
            Assert.True(player.Quests["Sinais"].Conclued && player.Quests["Sinais"].Actions.Values.All(a => a.Conclued));
            Assert.True(player.Quests["Despertar"].Conclued);
            Assert.Equal(new[] { "Desconfianca" }, QuestBankManager.ActiveQuests.Keys);
        }

        /// <summary>
        /// The thumbstick (the screen's left half) pushed up for two seconds, then let go.
        /// </summary>
        private static void Walk(TestGame game)
        {
            EngineFixture.Stick(new Vector2(200, 300), new Vector2(200, 240));
            for (int i = 0; i < 48; i++) game.Step();
            EngineFixture.Touch(TouchLocationState.Released, new Vector2(200, 240));
            for (int i = 0; i < 12; i++) game.Step();
        }

        /// <summary>
        /// Back opens the in-game menu on its options; Save is up until the file is written, then Resume.
        /// </summary>
        private static void Save(TestGame game)
        {
            game.Back();
            game.Tap(TestGame.Button(MenuControl.Current, TestGame.Text("optionsui", "save")));
            var overlay = Core.Instance.ControlManager.Controls.Values.OfType<SavingOverlay>().Last();
            game.Until(() => !overlay.Enabled);
            game.Tap(TestGame.Button(MenuControl.Current, TestGame.Text("optionsui", "resume")));
            Assert.False(MenuControl.Current.Visible);
        }

        /// <summary>
        /// The in-game menu's Load of the newest save, then a second of the scene.
        /// </summary>
        private static void Load(TestGame game)
        {
            game.Back();
            game.Tap(TestGame.Button(MenuControl.Current, TestGame.Text("optionsui", "carregar")));
            var list = MenuControl.Current.LoadGameScreen.LoadGame;
            game.Tap(list.SceneStatesListBox.Items.First());
            game.Tap(list.Loadbutton);
            Assert.False(MenuControl.Current.Visible);
            for (int i = 0; i < 24; i++) game.Step();
        }

        /// <summary>
        /// A save of Otto at the place, with his attributes at the level and Sinais, the first
        /// quest, concluded (an unfinished Sinais puts him back at its start).
        /// </summary>
        private static PlayerSaveData Saved(float level, Vector3 place)
        {
            var save = new PlayerSaveData { ID = "Otto", CharacterActor = CharacterActorEnum.Otto, PlayerPosition = place };
            save.PlayerAttributes.Lvl = level;
            save.PlayerAttributes.For = 1;
            save.QuestData.Quests.Add(new StandardQuest("Sinais", "quests.quest1title") { Conclued = true, IsActive = true });
            return save;
        }

        private static SaveData File(params PlayerSaveData[] saves)
        {
            var file = new SaveData { CurrentLanguage = "en-us" };
            file.Saves.AddRange(saves);
            return file;
        }
    }
}
