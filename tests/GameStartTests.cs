using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Futuron;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Nucleus;
using Nucleus.UI;
using Nucleus.UI.Controls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game itself (FuturonGame) standing on the fixture's GraphicsDevice: its first update
    /// makes the Core as the program does; Step is one turn of the program's loop.
    /// </summary>
    public sealed class TestGame : FuturonGame
    {
        public TestGame(GraphicsDeviceManager graphics)
        {
            GC.SuppressFinalize(this);
            typeof(FuturonGame).GetField("graphics", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, graphics);
            Services.RemoveService(typeof(IGraphicsDeviceService));
            Services.AddService(typeof(IGraphicsDeviceService), graphics);
            // The touch panel reports the screen's size, as the platform sets it (MouseTouchPanel).
            TouchPanel.DisplayWidth = EngineFixture.Width;
            TouchPanel.DisplayHeight = EngineFixture.Height;
        }

        public Texture2D BannerTexture { get { return Banner; } }
        public ProgressBarControl Bar { get { return bar; } }
        public bool ExitAsked { get { return (bool)typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); } }

        public void Step(double seconds = 1 / 24.0)
        {
            var time = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
            Update(time);
            Draw(time);
            // A game that runs draws its components (the ad) after its own Draw; this one never
            // runs, so they are drawn here.
            foreach (var drawable in Components.OfType<IDrawable>().Where(d => d.Visible)) drawable.Draw(time);
            EngineFixture.RunUIWork();
        }

        /// <summary>
        /// Steps until the condition holds (at most 60 s of real time: loads on other threads take
        /// real time, however fast the steps go).
        /// </summary>
        public void Until(Func<bool> done, double seconds = 1 / 24.0)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < 60, "timed out");
                Step(seconds);
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Waits for LoadRest (on the pool) in real time, running only the UI thread's queued work:
        /// frames here run faster than real time, and another second of them would fire the
        /// timer, and LoadRest, again.
        /// </summary>
        public void AwaitLoadRest()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!loadedRest)
            {
                Assert.True(watch.Elapsed.TotalSeconds < 60, "timed out");
                EngineFixture.RunUIWork();
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// A held tap in the middle of the control's touch zone.
        /// </summary>
        public void Tap(UIControl control)
        {
            Vector2 at = control.Bounds.Center.ToVector2();
            foreach (var state in new[] { TouchLocationState.Pressed, TouchLocationState.Released })
            {
                EngineFixture.Touch(state, at);
                Step();
                Step();
            }
        }

        /// <summary>
        /// A finger pressed at from, moved to to in equal moves, a step each, and lifted there.
        /// </summary>
        public void Drag(Vector2 from, Vector2 to, int moves)
        {
            EngineFixture.Touch(TouchLocationState.Pressed, from);
            Step();
            for (int i = 1; i <= moves; i++)
            {
                EngineFixture.Touch(TouchLocationState.Moved, new Vector2(from.X + (to.X - from.X) * i / moves, from.Y + (to.Y - from.Y) * i / moves));
                Step();
            }
            EngineFixture.Touch(TouchLocationState.Released, to);
            Step();
        }

        /// <summary>
        /// The phone's Back key (Escape), pressed for one frame.
        /// </summary>
        public void Back()
        {
            EngineFixture.SetKeys(Keys.Escape);
            Step();
            EngineFixture.SetKeys();
            Step();
        }

        public static T Screen<T>()
        {
            return Core.Instance.ControlManager.Controls.Values.OfType<T>().SingleOrDefault();
        }

        /// <summary>
        /// The first control of type T under root (depth first) that passes the test.
        /// </summary>
        public static T Find<T>(IControl root, Func<T, bool> test) where T : class, IControl
        {
            foreach (var child in ((BaseControl)root).Controls.Values)
            {
                var found = child as T != null && test((T)child) ? (T)child : Find(child, test);
                if (found != null) return found;
            }
            return null;
        }

        public static ButtonControl Button(IControl root, string text)
        {
            return Find<ButtonControl>(root, b => b.Text == text);
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        public static string Culture { get { return ((DefaultLanguageManager)Core.Instance.LanguageManager).Data.Culture; } }

        public static string Text(string database, string key)
        {
            return Core.Instance.LanguageManager.GetString(database, key);
        }
    }

    /// <summary>
    /// Runs the game on the fixture's thread with the user's save file and unpacked town set aside
    /// and given back afterwards, and the game's statics reset as a new program run has them.
    /// </summary>
    public static class GameRun
    {
        public const string SavePath = SaveData.Path;
        public static readonly string TownPath = Path.Combine("Content", @"models\newseth2013\newseth2013.nm");
        public const string Town = @"models\newseth2013\newseth2013.7z";

        public static void Run(EngineFixture fx, Action body)
        {
            fx.Run(() =>
            {
                byte[] save = Take(SavePath), town = Take(TownPath);
                try { body(); }
                finally
                {
                    End();
                    Guide.SetTrialModeForTest(true);
                    Put(SavePath, save);
                    Put(TownPath, town);
                }
            });
        }

        /// <summary>
        /// Starts the program again, with the files as they are, and runs it until LoadRest has put
        /// up the logo screen.
        /// </summary>
        public static TestGame Start(EngineFixture fx)
        {
            return Start(fx, null);
        }

        /// <summary>
        /// Starts the program with the town unpacked or not and a save file holding the language
        /// (none: a first run).
        /// </summary>
        public static TestGame Start(EngineFixture fx, bool installed, string language)
        {
            return Start(fx, () =>
            {
                Take(SavePath);
                Take(TownPath);
                if (installed) Core.Instance.ContentManager.ExtractNucleusModel(Town);
                if (language != null) SaveFile.Save(new SaveData { CurrentLanguage = language }, SavePath);
            });
        }

        /// <summary>
        /// Starts the program with the files that the action leaves in isolated storage.
        /// </summary>
        public static TestGame Start(EngineFixture fx, Action files)
        {
            End();
            var game = new TestGame(fx.Graphics);
            game.Step();
            if (files != null) files();
            // Player's static initializer reads the save file at the first use in a run.
            Player.Save = SaveFile.Load<SaveData>(SavePath);
            game.Step(1.0);
            game.AwaitLoadRest();
            return game;
        }

        /// <summary>
        /// A start with the town unpacked and the language chosen, past the logo and the support
        /// screen (Back on both) to the main menu.
        /// </summary>
        public static TestGame Menu(EngineFixture fx, string language = "en-us")
        {
            var game = Start(fx, true, language);
            game.Back();
            game.Back();
            Assert.NotNull(TestGame.Screen<MainMenuScreen>());
            return game;
        }

        /// <summary>
        /// The main menu's New game, then Play once the game screen has loaded.
        /// </summary>
        public static void NewGame(TestGame game)
        {
            game.Tap(TestGame.Button(TestGame.Screen<MainMenuScreen>(), TestGame.Text("menus", "newgame")));
            Play(game);
        }

        /// <summary>
        /// On the loading screen: Play once the game screen has loaded, then steps until the scene
        /// has given the player his quests (a new game or a loaded save).
        /// </summary>
        public static void Play(TestGame game)
        {
            var loading = TestGame.Screen<LoadingScreen>();
            game.Until(() => TestGame.Field<ButtonControl>(loading, "playButton").Enabled);
            game.Tap(TestGame.Field<ButtonControl>(loading, "playButton"));
            game.Until(() => Player.Current != null && Player.Current.Quests.Count > 0);
        }

        /// <summary>
        /// Ends the program: the scene as the menu's return does, the Core, the music; statics as
        /// a new run finds them.
        /// </summary>
        public static void End()
        {
            if (Core.Instance != null)
            {
                EngineFixture.Settle();
                if (SceneBase.Current != null) SceneBase.Current.EndGame();
                Player.Save = new SaveData();
                Core.Instance.Dispose();
            }
            MediaPlayer.Stop();
            FuturonGame.HQAd = null;
            FuturonGame.SoundManager = null;
            FuturonGame.CurrentInstance = null;
            UIControl.SetStaticFontPlace<SpriteFont>(null);
            EngineFixture.SetKeys();
        }

        /// <summary>
        /// Removes the file from isolated storage, giving its bytes (null when there was none).
        /// </summary>
        public static byte[] Take(string path)
        {
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!iso.FileExists(path)) return null;
                var bytes = new MemoryStream();
                using (var stream = iso.OpenFile(path, FileMode.Open)) stream.CopyTo(bytes);
                iso.DeleteFile(path);
                return bytes.ToArray();
            }
        }

        public static void Put(string path, byte[] bytes)
        {
            Take(path);
            if (bytes == null) return;
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!iso.DirectoryExists(Path.GetDirectoryName(path))) iso.CreateDirectory(Path.GetDirectoryName(path));
                using (var stream = iso.CreateFile(path)) stream.Write(bytes, 0, bytes.Length);
            }
        }
    }

    [Collection("Engine")]
    public class GameStartTests
    {
        private readonly EngineFixture fx;

        public GameStartTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void FirstUpdatesShowTheBannerAndBarThenLoadRestReadsSaveAndLanguagesAndPutsUpTheLogo()
        {
            GameRun.Run(fx, () =>
            {
                var game = new TestGame(fx.Graphics);
                game.Step();
                Assert.Equal(25, game.Bar.Value);
                Assert.NotNull(FuturonGame.SoundManager);
                var banner = new Color[1];
                game.BannerTexture.GetData(0, new Rectangle(0, 0, 1, 1), banner, 0, 1);
                Assert.Equal(banner[0], EngineFixture.BackBuffer(Core.Instance)[100 * EngineFixture.Width + 700]);
                Assert.Null(TestGame.Screen<NucleusLogoScreen>());

                game.Step(1.0);
                game.AwaitLoadRest();
                Assert.Equal(100, game.Bar.Value);
                Assert.Null(game.Save.CurrentLanguage);
                Assert.NotNull(GameRun.Take(GameRun.SavePath));
                var languages = (DefaultLanguageManager)Core.Instance.LanguageManager;
                Assert.Equal(new[] { "en-us", "pt-br" }, languages.Cultures.Keys.OrderBy(k => k));
                Assert.Equal("pt-br", languages.DefaultCulture);
                Assert.NotNull(TestGame.Screen<NucleusLogoScreen>());
                game.Step();
                Assert.True(game.BannerTexture.IsDisposed);
            });
        }

        [Fact]
        public void TheLogoScreenFadesTheLogosInAndOutThenAsksTheLanguageOnAFirstRun()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Start(fx, false, null);
                var logo = TestGame.Screen<NucleusLogoScreen>();
                Assert.Equal(0, logo.Garrebex.Color.A);
                game.Until(() => logo.Garrebex.Color.A > 200, 0.1);
                Assert.Equal(0, logo.Logo.Color.A);
                game.Until(() => logo.Logo.Color.A > 230, 0.1);
                Assert.True(logo.Garrebex.Color.A < 30);
                game.Until(() => TestGame.Screen<LanguageSelectScreen>() != null, 0.1);
                Assert.Null(TestGame.Screen<NucleusLogoScreen>());
                Assert.True(TestGame.Screen<LanguageSelectScreen>().IsStartScreen);
            });
        }

        [Fact]
        public void AFlagLoadsItsLanguageKeepsItInTheSaveFileAndTheNextStartUsesIt()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Start(fx, false, null);
                game.Back();
                game.Tap(TestGame.Screen<LanguageSelectScreen>().flag_USA);
                Assert.Equal("en-us", TestGame.Culture);
                Assert.Equal("en-us", SaveFile.Load<SaveData>(GameRun.SavePath).CurrentLanguage);
                Assert.Null(TestGame.Screen<LanguageSelectScreen>());
                Assert.NotNull(TestGame.Screen<InstallationScreen>());

                game = GameRun.Start(fx);
                Assert.Equal("en-us", game.Save.CurrentLanguage);
                game.Back();
                Assert.Equal("en-us", TestGame.Culture);
                Assert.NotNull(TestGame.Button(TestGame.Screen<InstallationScreen>(), TestGame.Text("menus", "instalar")));
            });
        }

        [Fact]
        public void InstallUnpacksTheTownIntoIsolatedStorageUnderTheOverlayThenOpensTheSupportScreen()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Start(fx, false, "pt-br");
                game.Back();
                var screen = TestGame.Screen<InstallationScreen>();
                var overlay = TestGame.Field<InstallationOverlay>(screen, "overlay");
                Assert.True(overlay.Visible);
                Assert.Equal(new Rectangle(0, 0, 800, 480), overlay.RectOverlay.Bounds);
                Assert.False(FuturonResources.IsGameInstalled());
                Assert.Equal(10, overlay.Arrows.Count);

                var install = TestGame.Button(screen, TestGame.Text("menus", "instalar"));
                game.Tap(install);
                Assert.False(install.Visible);
                game.Until(() => TestGame.Screen<WePoorGiveEsmolaScreen>() != null);
                Assert.Null(TestGame.Screen<InstallationScreen>());
                Assert.False(overlay.Visible);
                Assert.True(TestGame.Field<ProgressBarControl>(screen, "bar").Value > 0);
                Assert.True(FuturonResources.IsGameInstalled());

                // The unpacked model is the whole LZMA stream's content followed by the 576 marker.
                var unpacked = new MemoryStream();
                using (var packed = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Content", "models", "newseth2013", "newseth2013.7z")))
                    Nucleus.Compression.CompressionManager.Decompress(Nucleus.Compression.CompressionType._7zip, packed, unpacked);
                unpacked.Write(BitConverter.GetBytes(576), 0, 4);
                Assert.Equal(unpacked.ToArray(), GameRun.Take(GameRun.TownPath));
            });
        }

        [Fact]
        public void TheSupportScreenBackButtonOpensTheMainMenuWithTheTrialAd()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Start(fx, true, "en-us");
                game.Back();
                var support = TestGame.Screen<WePoorGiveEsmolaScreen>();
                Assert.NotNull(TestGame.Find<LabelControl>(support, l => l.Text == TestGame.Text("esmola", "esmola")));
                game.Tap(TestGame.Button(support, TestGame.Text("esmola", "voltar")));
                Assert.Null(TestGame.Screen<WePoorGiveEsmolaScreen>());
                var menu = TestGame.Screen<MainMenuScreen>();
                foreach (var key in new[] { "newgame", "loadgame", "options", "exit" })
                    Assert.NotNull(TestGame.Button(menu, TestGame.Text("menus", key)));

                Assert.True(Guide.IsTrialMode && Core.Instance.RunningTrial);
                Assert.Equal(new Rectangle(160, 390, 480, 80), FuturonGame.HQAd.Bounds);
            });
        }

        [Fact]
        public void TheMainMenuButtonsOpenTheirScreensAndNewGameLoadsTheGame()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Menu(fx);
                game.Tap(TestGame.Button(TestGame.Screen<MainMenuScreen>(), TestGame.Text("menus", "options")));
                Assert.Null(TestGame.Screen<MainMenuScreen>());
                Assert.NotNull(TestGame.Screen<OptionsScreen>());
                game.Back();
                game.Tap(TestGame.Button(TestGame.Screen<MainMenuScreen>(), TestGame.Text("menus", "loadgame")));
                Assert.NotNull(TestGame.Screen<LoadGameScreen>());
                game.Back();
                game.Tap(TestGame.Button(TestGame.Screen<MainMenuScreen>(), TestGame.Text("menus", "newgame")));
                Assert.Null(TestGame.Screen<MainMenuScreen>());
                var loading = TestGame.Screen<LoadingScreen>();

                // The comic: page one, dragged out of reach and back, is drawn again.
                var scroll = TestGame.Field<ScrollContainerControl>(loading, "scroll");
                game.Until(() => scroll.Container.Controls.Count == 44);
                var pageOne = (BackgroundControl)scroll.Container.Controls.Values.First();
                for (int i = 0; i < 4; i++) game.Drag(new Vector2(400, 150), new Vector2(100, 150), 10);
                Assert.Null(pageOne.BackgroundTexture);
                for (int i = 0; i < 20 && scroll.HorizontalScroll < 0; i++) game.Drag(new Vector2(400, 150), new Vector2(700, 150), 10);
                Assert.Equal(0, scroll.HorizontalScroll);
                Assert.NotNull(pageOne.BackgroundTexture);
                game.Until(() => loading.Controls.Values.OfType<Futuron.Screens.GamePlayScreen>().Any(s => s.Loaded));
                Assert.IsType<Futuron.Scenes.NewSethScene>(SceneBase.Current);
                // The loaded town leaves its unpacked file free for the install check.
                Assert.True(FuturonResources.IsGameInstalled());
            });
        }

        [Fact]
        public void BackOnEachStartScreenDoesWhatItsCodeSays()
        {
            GameRun.Run(fx, () =>
            {
                // The logo ends at once; on the first-run language choice Back ends the program.
                var game = GameRun.Start(fx, false, null);
                game.Back();
                Assert.Null(TestGame.Screen<NucleusLogoScreen>());
                Assert.False(game.ExitAsked);
                game.Back();
                Assert.True(game.ExitAsked);

                // The installation screen, before installing, ends the program too.
                game = GameRun.Start(fx, false, "en-us");
                game.Back();
                Assert.False(game.ExitAsked);
                game.Back();
                Assert.True(game.ExitAsked);

                // The support screen goes to one main menu; the main menu ignores Back for 500 ms,
                // then ends the program.
                game = GameRun.Start(fx, true, "en-us");
                game.Back();
                game.Back();
                Assert.Null(TestGame.Screen<WePoorGiveEsmolaScreen>());
                Assert.NotNull(TestGame.Screen<MainMenuScreen>());
                game.Back();
                Assert.False(game.ExitAsked);
                game.Step(0.5);
                game.Back();
                Assert.True(game.ExitAsked);
                Assert.NotNull(TestGame.Screen<MainMenuScreen>());
            });
        }

        [Fact]
        public void TheUnpackedTownInIsolatedStorageDecidesWhereTheFlagAndTheLogoLead()
        {
            GameRun.Run(fx, () =>
            {
                // A first run with the town already unpacked goes from the flag to the main menu.
                var game = GameRun.Start(fx, true, null);
                Assert.True(FuturonResources.IsGameInstalled());
                game.Back();
                game.Tap(TestGame.Screen<LanguageSelectScreen>().flag_Brazil);
                Assert.Equal("pt-br", TestGame.Culture);
                Assert.NotNull(TestGame.Button(TestGame.Screen<MainMenuScreen>(), TestGame.Text("menus", "newgame")));

                // An unpacked file without the end marker (an install cut short) is not the
                // installed game: it is deleted, and the logo leads to the installation screen.
                byte[] town = GameRun.Take(GameRun.TownPath);
                GameRun.Put(GameRun.TownPath, town.Take(town.Length - 4).ToArray());
                game = GameRun.Start(fx);
                game.Back();
                Assert.NotNull(TestGame.Screen<InstallationScreen>());
                Assert.Null(GameRun.Take(GameRun.TownPath));
            });
        }
    }
}
