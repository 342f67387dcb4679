using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using Futuron;
using Futuron.Quest;
using Futuron.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Nucleus;
using Nucleus.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Saving and loading a game: the in-game Save (SavingOverlay, SaveData.NewSave, SaveFile.Save
    /// of savefile.futuron), the Load game lists and SaveData.LoadSave. Each test runs the program
    /// as FuturonGame starts it, with the user's save file set aside and given back afterwards.
    /// </summary>
    [Collection("Engine")]
    public class GameSaveTests
    {
        private const string Town = @"models\newseth2013\newseth2013.7z";

        private readonly EngineFixture fx;

        public GameSaveTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void ASavedGameComesBackAfterARestartWhereAndAsItWas()
        {
            var place = new Vector3(-16800, 3492, 9860);
            var cages = new Vector3(4895, 255, 11306);
            WithSaveFile(null, () =>
            {
                // First run: a new game, the player's state set as play would leave it, saved
                // through the in-game menu's Save.
                Program(null, core =>
                {
                    Menu(core);
                    Tap(core, new Vector2(128, 240));
                    Play(core);
                    OpenMenu(core);
                    var player = Player.Current;
                    player.Physics.Sphere.Position = place;
                    player.Character.Attributes.ChangeLevel(3);
                    player.Character.Attributes.For = 5;
                    player.Character.Attributes.HP = 50;
                    foreach (var action in player.Quests["Sinais"].Actions.Values) action.Conclued = true;
                    player.Quests["Sinais"].Conclued = true;
                    var despertar = QuestManager.Singleton.Quests["Despertar"];
                    despertar.Conclued = true;
                    player.Quests.Add(despertar.ID, despertar);
                    QuestHelper.StartQuest(QuestManager.Singleton.Quests["Desconfianca"]);
                    Save(core);

                    // The in-game Load of that save: the scene starts again with the cages, as
                    // the save holds Despertar. Then a quest's progress, the cages moved, saved.
                    Tap(core, new Vector2(268, 204));
                    Tap(core, new Vector2(280, 206));
                    Tap(core, new Vector2(558, 393));
                    Assert.InRange(Vector3.Distance(place, Player.Current.Physics.Sphere.Position), 0, 1);
                    OpenMenu(core);
                    Player.Current.Quests["Desconfianca"].Actions["Moradia"].Conclued = true;
                    ((ActorControl)SceneBase.Current.Controls["Cages"]).Position = cages;
                    Save(core);
                    Assert.Equal(3, Player.Save.Saves.Count);
                });

                // Second run: the save read back from the file, listed by the main menu's Load
                // game, chosen and loaded.
                Program(null, core =>
                {
                    Assert.Equal(3, Player.Save.Saves.Count);
                    Menu(core);
                    Tap(core, new Vector2(310, 240));
                    var list = core.ControlManager.Controls.Values.OfType<LoadGameScreen>().Single().Controls.Values.OfType<LoadGameControl>().Single().SceneStatesListBox;
                    Assert.StartsWith("03 - ", list.Items.First().Text);
                    Tap(core, new Vector2(280, 206));
                    Tap(core, new Vector2(558, 393));
                    Play(core);

                    var player = Player.Current;
                    Assert.InRange(Vector3.Distance(place, player.Physics.Sphere.Position), 0, 1);
                    Assert.Equal(3, player.Character.Attributes.Lvl);
                    Assert.Equal(5, player.Character.Attributes.For);
                    Assert.Equal(50, player.Character.Attributes.HP);
                    // PlayerSaveData keeps no items: the character comes with the starting
                    // inventory CharacterManager gives it.
                    Assert.Equal(new[] { "HP Syringe (30)", "HP Syringe (30)", "HP Syringe (30)", "Stick (2)" }, player.Character.Items.Select(i => i.Name));
                    Assert.Equal(new[] { "Sinais", "Despertar", "Desconfianca" }, player.Quests.Keys);
                    Assert.True(player.Quests["Sinais"].Conclued && player.Quests["Sinais"].Actions.Values.All(a => a.Conclued));
                    Assert.True(player.Quests["Despertar"].Conclued);
                    // An unfinished quest starts again from its first action.
                    Assert.False(player.Quests["Desconfianca"].Conclued || player.Quests["Desconfianca"].Actions["Moradia"].Conclued);
                    Assert.Equal(new[] { "Desconfianca" }, QuestBankManager.ActiveQuests.Keys);
                    Assert.Equal(cages, ((ActorControl)SceneBase.Current.Controls["Cages"]).Position);
                });
            });
        }

        [Fact]
        public void AMissingOrEmptySaveFileIsReplacedByAFreshDefault()
        {
            foreach (var content in new[] { null, new byte[0] })
            {
                WithSaveFile(content, () => fx.WithCore(core =>
                {
                    var save = SaveFile.Load<SaveData>(SaveData.Path);
                    Assert.Empty(save.Saves);
                    Assert.Null(save.CurrentSave);
                    Assert.Null(save.CurrentLanguage);
                    Assert.False(save.Options.LowResolution || save.Options.AdvancedGraphics);
                    using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
                    using (var stream = iso.OpenFile(SaveData.Path, FileMode.Open))
                        Assert.Empty(SaveFile.Load<SaveData>(stream).Saves);
                }));
            }
        }

        [Fact]
        public void NewGameStartsTheFirstQuestWithoutSavesAndWithSavesLoadsTheLastEntry()
        {
            WithSaveFile(null, () =>
            {
                // No saves: the scene starts the first quest and makes the first save, kept in
                // memory until the player saves.
                Program(null, core =>
                {
                    Menu(core);
                    Tap(core, new Vector2(128, 240));
                    Play(core);
                    Assert.Equal(new[] { "Sinais" }, Player.Current.Quests.Keys);
                    Assert.Equal(new[] { "Sinais" }, QuestBankManager.ActiveQuests.Keys);
                    Assert.Same(Player.Save.CurrentSave, Player.Save.Saves.Single());
                    Assert.Empty(SaveFile.Load<SaveData>(SaveData.Path).Saves);
                });

                // Saves: the last entry, the oldest (NewSave puts the newest first), is loaded.
                Program(() => File(Saved(4, new Vector3(-17000, 3492, 9900)), Saved(2, new Vector3(-18000, 3492, 9900))), core =>
                {
                    Menu(core);
                    Tap(core, new Vector2(128, 240));
                    Play(core);
                    Assert.Same(Player.Save.Saves[1], Player.Save.CurrentSave);
                    Assert.Equal(2, Player.Current.Character.Attributes.Lvl);
                    Assert.InRange(Vector3.Distance(new Vector3(-18000, 3492, 9900), Player.Current.Physics.Sphere.Position), 0, 1);
                });
            });
        }

        [Fact]
        public void ASaveOfLevelZeroOrLessRestoresOnlyTheCharacterAndPosition()
        {
            WithSaveFile(null, () => Program(null, core =>
            {
                Menu(core);
                Tap(core, new Vector2(128, 240));
                Play(core);
                var save = Saved(0, new Vector3(-17000, 3492, 9900));
                save.PlayerAttributes.For = 9;
                save.TagPlayerAttributes = new SavePlayerAttributesData { Lvl = 5 };
                save.SceneData.SceneObjects.Add(new ObjectSceneData { ID = "Ana", SceneName = SceneBase.Current.ID, Translation = new Vector3(1, 2, 3) });
                Player.Save.CurrentSave = save;
                Player.Save.LoadSave();

                Assert.Equal(new Vector3(-17000, 3492, 9900), Player.Current.Physics.Sphere.Position);
                Assert.Equal(1, Player.Current.Character.Attributes.For);
                Assert.Empty(Player.Current.Quests);
                Assert.Null(Player.Current.Tag);
                Assert.NotEqual(new Vector3(1, 2, 3), ((Personage)SceneBase.Current.Controls["Ana"]).AIManager.CharacterPhysics.Sphere.Position);
            }));
        }

        [Fact]
        public void OptionsAndLanguageChosenFromTheMainMenuAreThoseTheInGameSaveWrites()
        {
            WithSaveFile(null, () => Program(null, core =>
            {
                Menu(core);
                Tap(core, new Vector2(490, 240));
                Tap(core, new Vector2(550, 197));
                Tap(core, new Vector2(730, 433));
                Tap(core, new Vector2(490, 240));
                Tap(core, new Vector2(550, 357));
                Tap(core, new Vector2(120, 250));
                // The in-game Save writes Player.Save whole.
                Assert.True(Player.Save.Options.AdvancedGraphics);
                Assert.Equal("pt-br", Player.Save.CurrentLanguage);
                var file = SaveFile.Load<SaveData>(SaveData.Path);
                Assert.True(file.Options.AdvancedGraphics);
                Assert.Equal("pt-br", file.CurrentLanguage);
            }));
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

        /// <summary>
        /// Runs one program run on the fixture's thread: a new Core, the fonts, languages and sound
        /// manager FuturonGame sets up, and Player.Save read from the file as Player's static
        /// initializer reads it at the first use in a run.
        /// </summary>
        private void Program(Func<SaveData> file, Action<Core> body)
        {
            fx.WithCore(core =>
            {
                // A run's end closes what it left open, as the end of the process does (the last
                // run's loader leaves the unpacked town open, locked for the install check).
                EngineFixture.CollectGarbage();
                UIControl.SetStaticFontPlace<SpriteFont>("fonts\\nFont18");
                core.LanguageManager.DefaultCulture = "pt-br";
                core.LanguageManager.AddCulture("en-us", "language\\en-us\\futuron.nlang");
                core.LanguageManager.AddCulture("pt-br", "language\\pt-br\\futuron.nlang");
                core.LanguageManager.LoadLanguage("en-us");
                FuturonGame.SoundManager = new FuturonSoundManager();
                FuturonGame.HQAd = null;
                if (!FuturonResources.IsGameInstalled()) core.ContentManager.ExtractNucleusModel(Town);
                if (file != null) SaveFile.Save(file(), SaveData.Path);
                Player.Save = SaveFile.Load<SaveData>(SaveData.Path);
                try { body(core); }
                finally
                {
                    // The program's end: the loads on pool threads finish, the scene ends as the
                    // menu's return ends it.
                    EngineFixture.Settle();
                    if (SceneBase.Current != null) SceneBase.Current.EndGame();
                    MediaPlayer.Stop();
                    FuturonGame.SoundManager = null;
                }
            });
        }

        private static MainMenuScreen Menu(Core core)
        {
            return core.ControlManager.AddControl(new MainMenuScreen());
        }

        /// <summary>
        /// From the loading screen: waits for the game screen to load, taps Play and runs until the
        /// scene has given the player his quests (a new game or a loaded save). The loading screen
        /// loads the game screen on a pool thread, which adds the in-game menu to the
        /// ControlManager: meanwhile no frame is drawn over the ControlManager's controls, only the
        /// GPU work the loader hands to this thread runs.
        /// </summary>
        private static void Play(Core core)
        {
            var loading = core.ControlManager.Controls.Values.OfType<LoadingScreen>().Single();
            GamePlayScreen screen = null;
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while ((screen = loading.Controls.Values.OfType<GamePlayScreen>().FirstOrDefault()) == null)
            {
                Assert.True(watch.Elapsed.TotalSeconds < 60, "the load did not start");
                core.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 24.0)));
                Thread.Sleep(1);
            }
            while (!screen.Loaded || screen.Enabled)
            {
                Assert.True(watch.Elapsed.TotalSeconds < 60, "timed out");
                EngineFixture.RunUIWork();
                Thread.Sleep(1);
            }
            EngineFixture.Settle();
            Tap(core, new Vector2(700, 420));
            Until(core, () => Player.Current != null && Player.Current.Quests.Count > 0);
        }

        private static void OpenMenu(Core core)
        {
            EngineFixture.SetKeys(Keys.Escape);
            Step(core);
            EngineFixture.SetKeys();
            Step(core);
            Assert.True(core.ControlManager.Controls.Values.OfType<MenuControl>().Single().Visible);
        }

        /// <summary>
        /// The in-game menu's Save: the overlay is up until the file is written.
        /// </summary>
        private static void Save(Core core)
        {
            Tap(core, new Vector2(508, 204));
            var overlay = core.ControlManager.Controls.Values.OfType<SavingOverlay>().Last();
            Until(core, () => !overlay.Enabled);
        }

        private static void Tap(Core core, Vector2 position)
        {
            EngineFixture.RunUIWork();
            EngineFixture.Tap(core, position);
        }

        private static void Step(Core core)
        {
            EngineFixture.RunUIWork();
            EngineFixture.Frame(core, 1 / 24.0);
        }

        /// <summary>
        /// Frames until done; between them the GPU work that loaders on pool threads hand to this
        /// thread is run, as MonoGame's game loop runs it.
        /// </summary>
        private static void Until(Core core, Func<bool> done)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < 60, "timed out");
                for (int i = 0; i < 10; i++)
                {
                    EngineFixture.RunUIWork();
                    Thread.Sleep(1);
                }
                Step(core);
            }
        }

        /// <summary>
        /// Runs the body with savefile.futuron holding the given bytes (none: no file), then gives
        /// the user's file back.
        /// </summary>
        private void WithSaveFile(byte[] content, Action body)
        {
            byte[] user = null;
            fx.Run(() => user = Swap(content));
            try { body(); }
            finally { fx.Run(() => Swap(user)); }
        }

        private static byte[] Swap(byte[] content)
        {
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                byte[] old = null;
                if (iso.FileExists(SaveData.Path))
                {
                    using (var stream = iso.OpenFile(SaveData.Path, FileMode.Open))
                    using (var bytes = new MemoryStream())
                    {
                        stream.CopyTo(bytes);
                        old = bytes.ToArray();
                    }
                    iso.DeleteFile(SaveData.Path);
                }
                if (content != null)
                    using (var stream = iso.CreateFile(SaveData.Path))
                        stream.Write(content, 0, content.Length);
                return old;
            }
        }
    }
}
