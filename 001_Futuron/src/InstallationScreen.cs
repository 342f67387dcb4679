/*
 * Builds the install screen's control tree: a background, a thin progress bar, the installation
 * overlay and a localized install button. The button's release goes to Collision_OnRelease, which
 * lives in another part of this partial class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Nucleus;
using Nucleus.UI;

namespace Futuron
{
    public partial class InstallationScreen : UIControl
    {
        private bool loaded, loading;
        private Nucleus.UI.Controls.BackgroundControl background;
        private InstallationOverlay overlay;
        private Nucleus.UI.Controls.ProgressBarControl bar;
        private long freeSpace;

        /// <summary>
        /// The menu background with an install button and the progress bar; the overlay shows over
        /// them until the model pack is unpacked.
        /// </summary>
        public InstallationScreen()
        {
            background = AddControl<Nucleus.UI.Controls.BackgroundControl>(new Nucleus.UI.Controls.BackgroundControl("textures\\screens\\menu_back"));
            background.Width = 800;
            background.Height = 480;
            background.Scale = Vector2.One * 0.5f;

            bar = AddControl<Nucleus.UI.Controls.ProgressBarControl>(new Nucleus.UI.Controls.ProgressBarControl());
            bar.Left = 40;
            bar.Top = 200;
            bar.Width = 320;
            bar.Height = 5;

            // The overlay is added after the background and bar, so it comes later in this
            // control's list than both.
            overlay = new InstallationOverlay();
            AddControl(overlay);

            // The button label comes from the "menus" language database under the key "instalar",
            // so it follows the current language.
            var button = AddControl<Nucleus.UI.Controls.ButtonControl>(GetNewButton(Core.Instance.LanguageManager.GetDatabase("menus").GetString("instalar"), 155f, 130f));
            // The handler is attached to release, not press.
            button.Collision.OnRelease += Collision_OnRelease;
        }
    }
}
