/*
 * Shows a horizontally scrolling comic while a game screen loads in the background, then lets the
 * player start that screen. The constructor builds the comic scroller with its first page and
 * queues LoadRest on the thread pool. LoadRest makes placeholder pages for the rest and hands them
 * over through the locked toAdd list, and ModifyControls moves them into the scroller on the frame
 * update. The first Update creates the screen named by the MenuEntry given to Load and loads its
 * content on another worker; once it reports Loaded, the Play button is enabled. Releasing that
 * button frees the comic textures and reveals the screen, and ModifyControls then removes the
 * comic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Nucleus;
using Physics3D = Nucleus.Physics3D;
using Nucleus.Physics3D;
using Nucleus.UI.Controls;
using Futuron.Quest;
using Futuron.Screens;
using Futuron.UI.Gameplay;

namespace Futuron
{
    public class LoadingScreen:BaseControl
    {
        protected Nucleus.UI.Controls.ScrollContainerControl scroll;
        protected Nucleus.UI.Controls.ButtonControl playButton;
        protected bool play;

        public SpriteControl LoadingSprite;
        public BackgroundControl content;
        public ProgressBarControl progress;
        private BackgroundControl backDisplay;

        private LanguageDatabase language;
        private bool loadedHQ;
        private bool startedLoadingGame;


        /// <summary>
        /// Set by Load, and it must be set before the first Update, which instantiates
        /// toLoad.ScreenType.
        /// </summary>
        protected MenuEntry toLoad;
        private BaseControl targetScreen;
        /// <summary>
        /// Pages built on the LoadRest worker thread wait here until ModifyControls adds them to
        /// the scroller; every access takes a lock on this list.
        /// </summary>
        private List<BackgroundControl> toAdd = new List<BackgroundControl>();

        public LoadingScreen()
        {
            FuturonGame.SoundManager.LoadComicBookSound();

            language = Core.Instance.LanguageManager.GetDatabase("HQ");

            if (FuturonGame.HQAd != null)
            {
                var rec = FuturonGame.HQAd.Bounds;
                
                // Repositions the ad from its current bounds before ads are shown; Update later
                // overrides its X on every frame to follow the scroll offset.
                FuturonGame.HQAd.Bounds = RectangleUtil.Center(rec, CenterPosition.Right);
                Core.Instance.AdManager.ShowAds();
            }

            content = AddControl<BackgroundControl>(new BackgroundControl());
            content.Width = 400;
            content.Height = 240;
            content.BackgroundColor = Color.Black;

            progress = new ProgressBarControl();

            progress.Value = 0;
            progress.Bottom = -5;
            progress.Height = 5;
            progress.Width = 400;
            progress.ShineColor = Color.LightGreen;

            AddControl<ProgressBarControl>(progress);
            progress.Value = 0;

            LoadingSprite = new SpriteControl();
            LoadingSprite.Font = Core.Instance.ContentManager.Load<NucleusFont>("fonts\\gamefont");

            LoadingSprite.Text = "Loading...";
            LoadingSprite.Bounds = RectangleUtil.Center(LoadingSprite.Bounds, CenterPosition.Center, 0.75f, true);

            Core.Instance.RenderManager2D.BackbufferColor = Color.White;
            scroll = content.AddControl<Nucleus.UI.Controls.ScrollContainerControl>(new Nucleus.UI.Controls.ScrollContainerControl());

            scroll.Top = 0;
            scroll.Left = 0;
            scroll.Width = 400;
            scroll.Height = 240;

            scroll.MaxRows = 1;
            scroll.BorderWidth = 20;
            scroll.ScrollType = ScrollTypeEnum.Horizontal;
            scroll.HorizontalScrollVisible = false;

            // Only the first page gets its texture here. Its path is also kept in Tag so the drag
            // handler can reload it after it has been unloaded.
            String hqImageName = "textures\\hqs\\1\\en-us\\hq (" + 1 + ").jpg";

            var hqImage = new BackgroundControl(hqImageName, 0, 240);
            hqImage.Tag = hqImageName;
            // Registered under the "hq" group so Collision_OnRelease can free every comic texture
            // with one DisposeResourceGroup call.
            Core.Instance.ResourceManager.RegisterResource("hq", hqImage.BackgroundTexture);

            scroll.AddNewItem(hqImage);

            // Page textures are loaded and unloaded only when a drag on the scroller finishes, in
            // Collision_OnDragCompleted.
            scroll.Collision.OnDragCompleted += Collision_OnDragCompleted;

            playButton = scroll.AddControl<ButtonControl>(GetNewButton("Play", 0, 0));
            playButton.Collision.OnRelease += Collision_OnRelease;
            playButton.Right = 5;
            playButton.Bottom = 5;
            // Stays disabled until ModifyControls sees the target screen loaded, because its
            // release handler uses targetScreen.
            playButton.Enabled = false;

            AddControl<SpriteControl>(LoadingSprite);

            // Because this is already set here, the first Update starts loading the target screen
            // without waiting for LoadRest to finish.
            loadedHQ = true;

            // LoadRest runs on a pool thread; its pages reach the scroller only through toAdd.
            System.Threading.ThreadPool.QueueUserWorkItem(LoadRest);

            backDisplay = AddControl<BackgroundControl>(new BackgroundControl() { BackgroundColor = Color.Black, Width = 150, Height = 80, Right = 10, Bottom = 10 });
            backDisplay.AddControl<LabelControl>(new LabelControl() { Left = 10, Top = 10, Width = 250, Height = 80, Color = Color.White, IsMultiline = true,
                                                                        Text = language.GetString("comousar") });


            var buttonBackDisplay = backDisplay.AddControl<ButtonControl>(GetNewButton(language.GetString("fechar"), 0, 0));
            buttonBackDisplay.Width = 40;
            buttonBackDisplay.Height = 20;
            buttonBackDisplay.Bottom = 3;
            buttonBackDisplay.Right = 3;
            buttonBackDisplay.Label.Top = 5;
            buttonBackDisplay.Label.Left = 10;

            // Closing only hides the help panel; ModifyControls also hides it once loading is
            // done.
            buttonBackDisplay.OnClick.Add((bot) =>
            {
                backDisplay.Visible = false;
            });
        }

        /// <summary>
        /// Keeps textures only for pages near the viewport. Walking from the last page to the
        /// first, a page counts as drawn when it or either neighbour is visible. Drawn pages
        /// without a texture get it back from Tag and are resized, and pages no longer drawn
        /// dispose their texture. Each loaded page is then placed 10 units right of its
        /// predecessor, so after a 400-wide page at Left 0 the next lands at Left 410.
        /// </summary>
        void Collision_OnDragCompleted(object sender, Nucleus.UI.DragEventArgs e)
        {
            for (int i = scroll.Container.Controls.Count - 1; i >= 0; i--)
            {
                var item = scroll.Container.Controls.Values.ElementAt(i) as Nucleus.UI.Controls.BackgroundControl;
                var prev = scroll.Container.Controls.Values.ElementAtOrDefault(i - 1) as Nucleus.UI.Controls.BackgroundControl;
                var next = scroll.Container.Controls.Values.ElementAtOrDefault(i + 1) as Nucleus.UI.Controls.BackgroundControl;

                bool drawn = item.IsVisible || (prev != null && prev.IsVisible) || (next != null && next.IsVisible);

                if (item.TextureName == null && drawn)
                {
                    // Tag holds the texture path stored where the page was made; resetting
                    // Width lets Adjust size the page from the loaded texture.
                    item.TextureName = (string)item.Tag;
                    item.Width = 0;
                    item.Adjust();
                }
                else if (!drawn && item.BackgroundTexture != null)
                {
                    item.BackgroundTexture.Dispose();
                    item.TextureName = null;
                }

                if (prev != null  && item.TextureName != null)
                {
                    item.Left = prev.Left + prev.Width + 10;
                }
            }
        }

        // Load all the parts of the HQ
        private void LoadRest(Object o)
        {
            
            // Pages 2 to 44 follow the same path pattern as page 1, so 43 placeholders are
            // created.
            for (int i = 2; i <= 44; i++)
            {
                String hqImageName = "textures\\hqs\\1\\en-us\\hq (" + i + ").jpg";
             
                // No texture name is given, so each page starts as an empty 400 by 240
                // placeholder; the path in Tag is loaded later by the drag handler.
                var hqImage = new BackgroundControl(null, 400, 240);
                hqImage.Tag = hqImageName;
                Core.Instance.ResourceManager.RegisterResource("hq", hqImage.BackgroundTexture);

                // This lock pairs with the one in ModifyControls, which drains the list on the
                // update thread.
                lock (toAdd) toAdd.Add(hqImage);
            }

            loadedHQ = true;
        }

        /// <summary>
        /// Reached only after the button is enabled, so targetScreen exists and has loaded. Frees
        /// the "hq" textures and shows the loaded screen; setting play makes ModifyControls call
        /// Play, which removes the comic.
        /// </summary>
        void Collision_OnRelease(Nucleus.UICollisionZone2D zone, bool inside)
        {
            play = true;
            Nucleus.Core.Instance.ResourceManager.DisposeResourceGroup("hq");
            this.targetScreen.Visible = this.targetScreen.Enabled = true;
        }

        public override void Update()
        {
            base.Update();

            // Runs once. Builds the screen from toLoad and loads its content through LoadScreen on
            // a pool thread, so the comic stays usable meanwhile.
            if (loadedHQ && !startedLoadingGame)
            {
                startedLoadingGame = true;
                targetScreen = (BaseControl)Activator.CreateInstance(toLoad.ScreenType);
                this.AddControl<Nucleus.BaseControl>(targetScreen, false);

                System.Threading.ThreadPool.QueueUserWorkItem(LoadScreen);
            }
            
            if (FuturonGame.HQAd != null)
            {
                var rec = FuturonGame.HQAd.Bounds;
                // Keeps the ad's horizontal position equal to the scroll offset.
                rec.X = (int)scroll.HorizontalScroll;

                FuturonGame.HQAd.Bounds = rec;
            }

            // Progress is the share of octree nodes plus meshes processed so far, and meshes count
            // toward the total only once some mesh has been processed. When every current count
            // equals its total, the ratio is 1 and the bar shows 100.
            if (Physics3D.OCTree.GeneralTotalNodes > 0 || NucleusModelData.GeneralTotalMeshes > 0)
            {
                progress.Value = (int)((Physics3D.OCTree.GeneralCurrentNodes + NucleusModelData.GeneralCurrentMeshes) / 
                                       (Physics3D.OCTree.GeneralTotalNodes + (NucleusModelData.GeneralCurrentMeshes > 0 ? NucleusModelData.GeneralTotalMeshes : 0)) * 100);

            }

            // Back or Escape returns to the main menu only after loading has finished, which
            // ModifyControls signals by setting progress to 100, and only before Play was pressed.
            if (Core.Instance.InputManager.IsBackOrEscapePress() && progress.Value == 100 && targetScreen.Loaded && !play)
            {
                OnEndReset();
            }
        }

        /// <summary>
        /// Opens a new main menu first, then disposes this screen, ends the current scene and
        /// removes this control from the manager.
        /// </summary>
        private void OnEndReset()
        {
            Core.Instance.ControlManager.AddControl<MainMenuScreen>(new MainMenuScreen());
            Dispose();
            SceneBase.Current.EndGame();
            Core.Instance.ControlManager.RemoveControl(this);
        }

        private ButtonControl GetNewButton(String text, float left, float top)
        {
            // Buttons are built at 180 by 97 and drawn at half scale.
            ButtonControl startButton = new ButtonControl(180, 97);
            startButton.Scale = Vector2.One * 0.5f;
            startButton.ButtonTextureName = "textures\\ui\\button_use_item";
            startButton.ButtonTextureNamePress = "textures\\ui\\button_use_item_hover";
            startButton.Text = text;
            startButton.Left = left;
            startButton.Top = top;
            startButton.CentralizeLabel();
            startButton.Label.Color = Color.White;

            return startButton;
        }

        public void Load(MenuEntry entry)
        {
            toLoad = entry;
        }

        public override void ModifyControls()
        {
            // Once the target screen reports Loaded, the Play button becomes usable and the
            // progress bar and help panel are hidden, while the comic stays readable.
            if (targetScreen != null && targetScreen.Loaded && scroll.Enabled)
            {
                playButton.Enabled = true;
                progress.Value = 100;
                progress.Visible = false;
                backDisplay.Visible = false;
            }

            bool y = false;

            if (play && !y)
            {
                // play is set by the Play button's release handler.
                Play();
                y = true;
            }

            // Pages are added here, on the frame update, and not from the worker thread that
            // created them; the list is shared with that thread, so both take its lock.
            lock (toAdd)
            {
                for (int i = 0; i < toAdd.Count; i++)
                {
                    var hq = toAdd[i];
                    scroll.AddNewItem(hq);
                }

                toAdd.Clear();
            }

            base.ModifyControls();
        }

        private void Play()
        {
            // Removing content takes the scroller and all comic pages with it; the target screen,
            // which was added to this control directly, stays.
            Core.Instance.AdManager.HideAds();
            this.RemoveControl(content);
            this.RemoveControl(LoadingSprite);
        }

        /// <summary>
        /// Runs on a pool thread queued by Update. After loading, the screen is kept hidden and
        /// disabled until the Play button reveals it.
        /// </summary>
        public void LoadScreen(Object state)
        {
            targetScreen.LoadContent();
            targetScreen.Visible = targetScreen.Enabled = false;
        }
    }
}
