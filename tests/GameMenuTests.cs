/*
 * Drives the game's menus through TestGame inside GameRun.Run, sharing the engine fixture. Each
 * fact reaches the main menu, taps buttons or sends Back, then checks which screen is shown, what
 * the button labels read, and what the save file on disk holds. OpenOptions and Label are
 * shortcuts to the options screen and its button texts. Printed captures console output around an
 * action, so tests can check what the message box and the phone tasks print, and in what order.
 * Some facts start the game again to see what survives a restart.
 */
using System;
using System.IO;
using System.Linq;
using Futuron;
using Microsoft.Advertising.Mobile.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Nucleus;
using Nucleus.UI.Controls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit runs the classes in the "Engine" collection one at a time, so these tests never drive
    /// the engine at the same moment as another class in that collection.
    /// </summary>
    [Collection("Engine")]
    public class GameMenuTests
    {
        /// <summary>
        /// The fixture handed in by xUnit; every GameRun call gets it, so all facts use one engine.
        /// </summary>
        private readonly EngineFixture fx;

        public GameMenuTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Needs the main menu on screen. It finds the button by the localized "options" text of
        /// the current language, so it also works after a language change, and it returns the
        /// options screen that the tap opened.
        /// </summary>
        private static OptionsScreen OpenOptions(TestGame game)
        {
            game.Tap(TestGame.Button(TestGame.Screen<MainMenuScreen>(), TestGame.Text("menus", "options")));
            return TestGame.Screen<OptionsScreen>();
        }

        /// <summary>
        /// Reads a ButtonControl field of the options screen by its field name. Toggles read "On"
        /// or "Off", while ChangeLanguage shows the current culture code, for example "pt-br".
        /// </summary>
        private static string Label(OptionsScreen options, string button)
        {
            return TestGame.Field<ButtonControl>(options, button).Text;
        }

        /// <summary>
        /// What the game prints (MessageBox and the phone tasks' stand-ins) while the action runs.
        /// </summary>
        private static string Printed(Action action)
        {
            // The previous writer is kept so the finally restores it even when the action throws;
            // otherwise later output would keep going into this StringWriter.
            var before = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try { action(); }
            finally { Console.SetOut(before); }
            return printed.ToString();
        }

        [Fact]
        public void OptionsTogglesAreSavedOnBackAndInForceForTheNextOptionsScreenAndAfterARestart()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Menu(fx);
                var options = OpenOptions(game);
                // A fresh run starts with both toggles off.
                Assert.Equal(("Off", "Off"), (Label(options, "GraphicsButton"), Label(options, "LowResolutionButton")));
                game.Tap(TestGame.Field<ButtonControl>(options, "GraphicsButton"));
                game.Tap(TestGame.Field<ButtonControl>(options, "LowResolutionButton"));
                Assert.Equal(("On", "On"), (Label(options, "GraphicsButton"), Label(options, "LowResolutionButton")));
                // Tapping changes the labels only; the file on disk still holds false until the
                // screen is left.
                Assert.False(SaveFile.Load<SaveData>(GameRun.SavePath).Options.LowResolution);

                // Leaving by the Back button is what writes both toggles to the save.
                game.Tap(TestGame.Button(options, TestGame.Text("menus", "back")));
                Assert.Null(TestGame.Screen<OptionsScreen>());
                var saved = SaveFile.Load<SaveData>(GameRun.SavePath);
                Assert.True(saved.Options.AdvancedGraphics && saved.Options.LowResolution);
                // Leaving the screen also writes the current language to the save.
                Assert.Equal("en-us", saved.CurrentLanguage);
                options = OpenOptions(game);
                Assert.Equal(("On", "On"), (Label(options, "GraphicsButton"), Label(options, "LowResolutionButton")));

                // Start runs the game again from the file, so the values can only come from the
                // save.
                game = GameRun.Start(fx);
                Assert.True(game.Save.Options.AdvancedGraphics && game.Save.Options.LowResolution);
            });
        }

        [Fact]
        public void ChoicesMadeAfterTheGameReadItsSaveAreKeptByTheGamesNextSave()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Menu(fx);
                var options = OpenOptions(game);
                game.Tap(TestGame.Field<ButtonControl>(options, "GraphicsButton"));
                game.Tap(TestGame.Field<ButtonControl>(options, "ChangeLanguage"));
                // The Brazil flag switches to pt-br; opening the options and pressing Back then
                // saves that state.
                game.Tap(TestGame.Screen<LanguageSelectScreen>().flag_Brazil);
                OpenOptions(game);
                game.Back();

                GameRun.NewGame(game);
                // A SavingOverlay added after New game performs a save, and the loop waits until
                // it disables itself. The file written then must still carry the graphics toggle
                // and pt-br, which were chosen after the game had read its save.
                var saving = Core.Instance.ControlManager.AddControl(new SavingOverlay());
                game.Until(() => !saving.Enabled);
                var saved = SaveFile.Load<SaveData>(GameRun.SavePath);
                Assert.True(saved.Options.AdvancedGraphics);
                Assert.Equal("pt-br", saved.CurrentLanguage);
            });
        }

        [Fact]
        public void TheSoundToggleSwitchesTheAudioManagerOnlySoARestartHasSoundAgain()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Menu(fx);
                var options = OpenOptions(game);
                Assert.Equal("On", Label(options, "SoundEnabled"));
                game.Tap(TestGame.Field<ButtonControl>(options, "SoundEnabled"));
                // The toggle acts on the AudioManager at once, and the label follows it.
                Assert.False(Core.Instance.AudioManager.SoundEnabled);
                Assert.Equal("Off", Label(options, "SoundEnabled"));
                game.Back();
                // Within the same run, the options screen reopens showing the changed state.
                Assert.Equal("Off", Label(OpenOptions(game), "SoundEnabled"));

                // A new menu run has sound again, so this setting is not carried in the save.
                game = GameRun.Menu(fx);
                Assert.True(Core.Instance.AudioManager.SoundEnabled);
                Assert.Equal("On", Label(OpenOptions(game), "SoundEnabled"));
            });
        }

        [Fact]
        public void LanguageOpensTheLanguageChoiceAndAFlagRelabelsTheMenus()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Menu(fx, "pt-br");
                // Started in pt-br, the main menu already shows the Portuguese text.
                Assert.NotNull(TestGame.Button(TestGame.Screen<MainMenuScreen>(), "Novo jogo"));
                var options = OpenOptions(game);
                Assert.Equal("pt-br", Label(options, "ChangeLanguage"));
                game.Tap(TestGame.Field<ButtonControl>(options, "ChangeLanguage"));
                Assert.Null(TestGame.Screen<OptionsScreen>());
                var choice = TestGame.Screen<LanguageSelectScreen>();
                // Opened from the options, the language choice is not the start screen.
                Assert.False(choice.IsStartScreen);

                // The USA flag sets the culture, writes it to the save and leads to a main menu
                // labeled in English.
                game.Tap(choice.flag_USA);
                Assert.Equal("en-us", TestGame.Culture);
                Assert.Equal("en-us", SaveFile.Load<SaveData>(GameRun.SavePath).CurrentLanguage);
                var menu = TestGame.Screen<MainMenuScreen>();
                // Each key is turned into its localized text, the matching button is found, and
                // its text is compared in the same order as the expected English words.
                Assert.Equal(new[] { "New game", "Load game", "Options", "Exit" },
                    new[] { "newgame", "loadgame", "options", "exit" }.Select(k => TestGame.Button(menu, TestGame.Text("menus", k)).Text));
                Assert.NotNull(TestGame.Button(OpenOptions(game), "Back"));
            });
        }

        [Fact]
        public void CreditsListTheCreditLinesAndATappedLinkAsksThenOpensTheBrowserOnlyOnOK()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Menu(fx);
                game.Tap(TestGame.Field<ButtonControl>(OpenOptions(game), "About"));
                var credits = TestGame.Screen<CreditsScreen>();
                // While the credits show, the ad is hidden.
                Assert.False(AdGameComponent.Current.Visible);
                foreach (var key in new[] { "programmers", "sound", "support", "suggestions" })
                    Assert.NotNull(TestGame.Find<LabelControl>(credits, l => l.Text == TestGame.Text("credits", key)));

                // The link is below the screen: a drag up brings it in, then a tap opens it.
                var link = TestGame.Find<LabelControl>(credits, l => l.Text == "http://game.example/");
                // At first the link lies entirely below the bottom of the screen.
                Assert.True(link.Bounds.Top > EngineFixture.Height);
                // A 300-pixel upward drag scrolls the credits; one more frame is stepped before
                // the link's center is checked to be on screen.
                game.Drag(new Vector2(150, 400), new Vector2(150, 100), 15);
                game.Step();
                Assert.InRange(link.Bounds.Center.Y, 0, EngineFixture.Height);
                // Declined, the question opens nothing; accepted, the browser.
                System.Windows.MessageBox.SetAnswerForTest(System.Windows.MessageBoxResult.Cancel);
                string printed = Printed(() => game.Tap(link));
                // The line shows the question asked, the buttons offered and the answer given.
                Assert.Contains("[MessageBox] : " + TestGame.Text("credits", "opensite") + " (OKCancel) -> Cancel", printed);
                Assert.DoesNotContain("[WebBrowserTask]", printed);
                System.Windows.MessageBox.SetAnswerForTest(System.Windows.MessageBoxResult.OK);
                printed = Printed(() => game.Tap(link));
                Assert.Contains("[WebBrowserTask] open http://game.example/", printed);
                // The question is printed before the browser opens, so the browser waits for the
                // OK.
                Assert.True(printed.IndexOf("[MessageBox]") < printed.IndexOf("[WebBrowserTask]"));

                // The credits' own Back button returns to the options screen.
                game.Tap(TestGame.Button(credits, TestGame.Text("menus", "back")));
                Assert.Null(TestGame.Screen<CreditsScreen>());
                Assert.NotNull(TestGame.Screen<OptionsScreen>());
            });
        }

        [Fact]
        public void TheSupportScreenBuyAndRateOpenTheMarketplaceTasks()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Start(fx, true, "en-us");
                // Back from the started game shows the support screen.
                game.Back();
                var support = TestGame.Screen<WePoorGiveEsmolaScreen>();
                Assert.Contains("[MarketplaceDetailTask] open the marketplace page of Applications MARKETPLACE_APP_ID",
                    Printed(() => game.Tap(TestGame.Button(support, TestGame.Text("esmola", "comprar")))));
                Assert.Contains("[MarketplaceReviewTask] open the review page of this app",
                    Printed(() => game.Tap(TestGame.Button(support, TestGame.Text("esmola", "classifique")))));
                // Both taps only print their task; the support screen stays the same instance.
                Assert.Same(support, TestGame.Screen<WePoorGiveEsmolaScreen>());
            });
        }

        [Fact]
        public void TheTrialCheckStaysInForceAndDecidesTheAd()
        {
            GameRun.Run(fx, () =>
            {
                // No one makes a key: the game runs as a trial, and its ad follows the menus.
                Assert.True(Guide.IsTrialMode);
                var game = GameRun.Menu(fx);
                var ad = FuturonGame.HQAd;
                OpenOptions(game);
                // On the options screen the ad keeps this rectangle and stays visible.
                Assert.Equal(new Rectangle(160, 400, 480, 80), ad.Bounds);
                Assert.True(AdGameComponent.Current.Visible);
                game.Back();
                // Moving between menus keeps the same ad object and the trial state.
                Assert.Same(ad, FuturonGame.HQAd);
                Assert.True(Guide.IsTrialMode);

                // A bought game (the test's own call) shows none.
                Guide.SetTrialModeForTest(false);
                GameRun.Menu(fx);
                // Once trial mode is off, a new menu run reports no trial and creates no ad.
                Assert.False(Core.Instance.RunningTrial);
                Assert.Null(FuturonGame.HQAd);
            });
        }

        [Fact]
        public void LoadGameListsNothingWithoutSavesAndLoadDoesNothingThen()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Menu(fx);
                game.Tap(TestGame.Button(TestGame.Screen<MainMenuScreen>(), TestGame.Text("menus", "loadgame")));
                var screen = TestGame.Screen<LoadGameScreen>();
                var list = TestGame.Field<LoadGameControl>(screen, "loadGame");
                // Without saves the list is empty, so Load keeps this screen and no LoadingScreen
                // opens.
                Assert.Empty(list.SceneStatesListBox.Items);
                game.Tap(list.Loadbutton);
                Assert.Same(screen, TestGame.Screen<LoadGameScreen>());
                Assert.Null(TestGame.Screen<LoadingScreen>());
            });
        }

        [Fact]
        public void BackOnTheMenuScreensReturnsWhereTheirCodeSays()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Menu(fx);
                // Options' Back key saves (the toggle) and goes to the main menu.
                var options = OpenOptions(game);
                game.Tap(TestGame.Field<ButtonControl>(options, "LowResolutionButton"));
                // The Back key saves the toggle just as the button does.
                game.Back();
                Assert.True(SaveFile.Load<SaveData>(GameRun.SavePath).Options.LowResolution);
                Assert.NotNull(TestGame.Screen<MainMenuScreen>());

                // Credits go back to the options, the language choice too (from the options).
                game.Tap(TestGame.Field<ButtonControl>(OpenOptions(game), "About"));
                game.Back();
                Assert.Null(TestGame.Screen<CreditsScreen>());
                game.Tap(TestGame.Field<ButtonControl>(TestGame.Screen<OptionsScreen>(), "ChangeLanguage"));
                game.Back();
                Assert.Null(TestGame.Screen<LanguageSelectScreen>());
                // None of these Backs asks the game to exit.
                Assert.False(game.ExitAsked);

                // Load game, by key and by its button, goes to the main menu.
                game.Back();
                // The button lambda looks up the LoadGameScreen only when it runs, because each
                // pass opens a new one at the line below.
                foreach (var back in new Action[] { game.Back, () => game.Tap(TestGame.Field<LoadGameControl>(TestGame.Screen<LoadGameScreen>(), "loadGame").Backbutton) })
                {
                    game.Tap(TestGame.Button(TestGame.Screen<MainMenuScreen>(), TestGame.Text("menus", "loadgame")));
                    back();
                    Assert.Null(TestGame.Screen<LoadGameScreen>());
                    Assert.NotNull(TestGame.Screen<MainMenuScreen>());
                }
                Assert.False(game.ExitAsked);
            });
        }

        [Fact]
        public void ExitEndsTheProgram()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Menu(fx);
                game.Tap(TestGame.Button(TestGame.Screen<MainMenuScreen>(), TestGame.Text("menus", "exit")));
                // The main menu's Exit button is the only path here that sets ExitAsked.
                Assert.True(game.ExitAsked);
            });
        }
    }
}
