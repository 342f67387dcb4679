/*
 * Sets up the game window and engine, then stages loading behind a banner and progress bar. The
 * constructor fixes an 800x480 full-screen back buffer, a fixed 24 fps step, and tap, double-tap
 * and free-drag gestures. It also records the instance in the static CurrentInstance. The first
 * Update creates the engine, the 2D effect manager, the banner and the sound manager, and starts a
 * one-second timer. That timer calls LoadRest, which loads the save file and languages and then
 * opens the logo screen. Draw shows the banner and bar until LoadRest finishes, then disposes the
 * banner.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Nucleus;
using Nucleus.Rendering;
using Nucleus.Skinning;
using Nucleus.UI;
using Nucleus.UI.Controls;
using Microsoft.Xna.Framework.Input;
using System.IO.IsolatedStorage;
using System.IO.Compression;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Nucleus.Advertising;

namespace Futuron
{
    public class FuturonGame : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        public static readonly string ApplicationId = "YOUR_APPLICATION_ID";
        public static readonly string AdUnitId = "YOUR_AD_UNIT_ID"; 
        public static FuturonSoundManager SoundManager;
        public static FuturonGame CurrentInstance;
        public Player CurrentPlayer;

        public Effect3DManager Draws2DManager { get; set; }

        public FuturonGame()
            : base()
        {
            System.Windows.Application.Current.UnhandledException += Current_UnhandledException;
            CurrentInstance = this;
            graphics = new GraphicsDeviceManager(this);
            this.IsFixedTimeStep = true;
            graphics.PreferMultiSampling = false;
            graphics.SynchronizeWithVerticalRetrace = false;
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 480;
            graphics.IsFullScreen = true;
            graphics.PreferredBackBufferFormat = SurfaceFormat.Color;
            // 1000 / 24 gives a fixed step of about 41.7 ms per frame.
            TargetElapsedTime = TimeSpan.FromMilliseconds(1000.0 / 24);
            this.InactiveSleepTime = TimeSpan.FromSeconds(1);
            Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures = Microsoft.Xna.Framework.Input.Touch.GestureType.Tap | Microsoft.Xna.Framework.Input.Touch.GestureType.DoubleTap | Microsoft.Xna.Framework.Input.Touch.GestureType.FreeDrag;
        }

        private void Current_UnhandledException(object sender, System.Windows.ApplicationUnhandledExceptionEventArgs e)
        {
            System.Windows.MessageBox.Show("An unexpected error occurred, please, if the error persists, report the error in support@game.example.", "UNEXPECTED ERROR", System.Windows.MessageBoxButton.OK);
            // Marking the exception handled keeps the application running after the message box
            // closes.
            e.Handled = true;
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            // The startLoading flag makes this setup block run only on the first frame. The font
            // place is set before the Core is constructed.
            if (!startLoading)
            {
                startLoading = true;

                UIControl.SetStaticFontPlace<SpriteFont>("fonts\\nFont18");
                core = new Core(graphics, RenderingType.ForwardDX9);
                core.Initialize(this);
                // Floating damage numbers (BattleManager adds them) are updated and drawn over the scene.
                Draws2DManager = core.ControlManager.AddControl(Effect3DManager.Singleton);
                bar = new ProgressBarControl();
                bar.Value = 0;
                bar.Origin = new Vector2(40, 180);
                bar.Height = 10;
                bar.Width = 320;
                bar.ShineColor = new Color(64, 76, 88);
                core.DebugManager.DebugEnabled = false;
                core.DebugManager.Enabled = false;
                timer = new NTimer();
                timer.AsyncEvents = true;
                // Fires LoadRest about one second after it is added to the control manager.
                timer.Interval = 1000;
                timer.Tick += LoadRest;
                Core.Instance.ControlManager.AddControl(timer);

                Banner = core.ContentManager.Load<Texture2D>("textures\\futuron banner");
                bar.Value = 25;

                SoundManager = new FuturonSoundManager();
            }
            // Components first: the touch stand-in hands this frame's touch to the panel before
            // the engine reads it, as the phone's panel is read before Update (a double tap and
            // the press it ends must come in the same frame for a character's double tap).
            base.Update(gameTime);
            core.Update(gameTime);
            SoundManager.Update();
        }

        void LoadRest()
        {
            // Removes the timer first so that LoadRest runs only once.
            core.ControlManager.RemoveControl(timer);
            bar.Value = 60;
            
            // The loaded save is passed to the logo screen below.
            Save = SaveFile.Load<SaveData>(SaveData.Path);
            bar.Value = 80;

            core.LanguageManager.DefaultCulture = "pt-br";
            core.LanguageManager.AddCulture("en-us", "language\\en-us\\futuron.nlang");
            core.LanguageManager.AddCulture("pt-br", "language\\pt-br\\futuron.nlang");
            bar.Value = 100;

            core.ControlManager.AddControl<NucleusLogoScreen>(new NucleusLogoScreen(Save));

            // Set only after every loading step, so Draw keeps showing the banner until then.
            loadedRest = true;
        }

        protected override void Draw(GameTime gameTime)
        {
            // The core is null on any Draw that comes before the first Update.
            if (core != null)
            {
                core.Draw(gameTime);
                if (this.Banner != null)
                {
                    if (loadedRest)
                    {
                        // The Banner field stays non-null after disposal, so the IsDisposed check
                        // stops it from being disposed again on later frames.
                        if (!this.Banner.IsDisposed)
                            this.Banner.Dispose();
                    }
                    else
                    {
                        IDrawer2D spriteDrawer = Core.Instance.RenderManager2D.Drawer;
                        spriteDrawer.Begin();

                        // The banner fills the whole viewport, and the progress bar is drawn over
                        // it in the same Begin/End pair.
                        spriteDrawer.Draw(this.Banner, GraphicsDevice.Viewport.Bounds, Color.White);

                        bar.CustomDraw(spriteDrawer);

                        spriteDrawer.End();
                    }
                }
            }
            base.Draw(gameTime);
        }

        protected bool startLoading;

        protected NTimer timer;

        protected Texture2D Banner;

        protected ProgressBarControl bar;
        protected bool loadedRest;

        public static IAd HQAd;

        private Core core;
        public SaveData Save;
    }
}
