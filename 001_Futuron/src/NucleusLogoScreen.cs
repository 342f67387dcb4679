/*
 * Plays a timed splash sequence. The Garrebex logo fades in, then cross-fades to the Nucleus logo,
 * which fades out before the screen removes itself. The constructor sets a black backbuffer and an
 * 800x480 resolution, creates both logos transparent, and queues keyframes on an Anim_Delegate
 * inside a timeline. End is reached by the last keyframe or by pressing Back. It disposes the
 * screen and adds either the language selection screen or, when a language is saved, a next screen
 * chosen by whether the game is installed.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Nucleus;
using Nucleus.Rendering;
using Nucleus.UI.Controls;
using Input = Nucleus.InputManager;
#endregion

namespace Futuron
{
    /// <summary>
    /// Splash screen that shows the logos
    /// </summary>
    public class NucleusLogoScreen : BaseControl
    {
        public BackgroundControl Logo, Garrebex;

        protected SaveData saveData;


        public BaseAnimationTimeLine TimeLine;
        public Anim_Delegate Animation;

        /// <summary>
        /// Guards End so its teardown runs once even if both the final keyframe and the Back button
        /// reach it.
        /// </summary>
        bool ended = false;

        public NucleusLogoScreen(SaveData save)
        {
            saveData = save;

            Logo = AddControl<BackgroundControl>(new BackgroundControl("textures\\nucleus logo", 400, 240));
            Logo.Color = Color.Transparent;

            Garrebex = AddControl<BackgroundControl>(new BackgroundControl("textures\\garrebex games", 400, 240));
            Garrebex.Color = Color.Transparent;

            Core.Instance.RenderManager2D.BackbufferColor = Color.Black;
            Core.Instance.RenderManager2D.ApplyCustomResolution(800, 480, true);
            TimeLine = new BaseAnimationTimeLine();
            AddControl<BaseAnimationTimeLine>(TimeLine);

            Animation = new Anim_Delegate();
            TimeLine.AddAnimation(Animation);
            Core.Instance.AnimationManager.Play();

            // Scales every keyframe time; at 1 the frames sit at 0, 100, 200, 300, 400, 500 and
            // 550.
            float velfator = 1f;

            Animation.SubmitFrame(0, Start);
            Animation.SubmitFrame((int)(100 * velfator), Start);
            Animation.SubmitFrame((int)(200 * velfator), null);
            Animation.SubmitFrame((int)(300 * velfator), Change);
            Animation.SubmitFrame((int)(400 * velfator), null);
            Animation.SubmitFrame((int)(500 * velfator), _Hide);
            Animation.SubmitFrame((int)(550 * velfator), End);
        }

        public override void Update()
        {
            base.Update();

            // Back skips the rest of the sequence by calling End directly with a factor of 0.
            if (Core.Instance.InputManager.IsButtonPress(Microsoft.Xna.Framework.Input.Buttons.Back))
                End(0, Animation);


        }

        private void Start(float factor, Anim_Delegate del)
        {
            Garrebex.Color = Color.Lerp(Color.Transparent, Color.White, factor);
        }

        private void Change(float factor, Anim_Delegate del)
        {
            Logo.Color = Color.Lerp(Color.Transparent, Color.White, factor);
            Garrebex.Color = Color.Lerp(Color.White, Color.Transparent, factor);
        }

        private void _Hide(float factor, Anim_Delegate del)
        {
            
            Logo.Color = Color.Lerp(Color.White, Color.Transparent, factor);

        }

        private void End(float factor, Anim_Delegate del)
        {
            if (!ended)
            {
                ended = true;
                var c = Core.Instance;

                Logo.BackgroundTexture.Dispose();
                c.ControlManager.RemoveControl(this);
                this.Dispose();

                // Stops the same Core AnimationManager that the constructor started.
                c.AnimationManager.Stop();

                // With no CurrentLanguage saved, the language screen opens marked as the start
                // screen. Otherwise the saved language is loaded before
                // FuturonResources.IsGameInstalled picks which screen follows.
                if (saveData.CurrentLanguage == null)
                {
                    var lang = new LanguageSelectScreen(saveData);
                    lang.IsStartScreen = true;
                    c.ControlManager.AddControl<LanguageSelectScreen>(lang);
                }
                else
                {
                    Core.Instance.LanguageManager.LoadLanguage(saveData.CurrentLanguage);

                    if (FuturonResources.IsGameInstalled())
                    {
                        c.ControlManager.AddControl<WePoorGiveEsmolaScreen>(new WePoorGiveEsmolaScreen());
                    }
                    else
                        c.ControlManager.AddControl<InstallationScreen>(new InstallationScreen());
                }

            }
        }
    }
}
