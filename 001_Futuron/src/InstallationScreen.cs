using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Nucleus;
using Nucleus.UI;

namespace Futuron
{
    public partial class InstallationScreen : UIControl
    {
        /// <summary>
        /// Loading has started and finished are tracked separately, so setup work can be kept from
        /// running twice.
        /// </summary>
        private bool loaded, loading;
        private Nucleus.UI.Controls.BackgroundControl background;
        private InstallationOverlay overlay;
        private Nucleus.UI.Controls.ProgressBarControl bar;
        /// <summary>
        /// Free storage on the device, in bytes.
        /// </summary>
        private long freeSpace;
    }
}
