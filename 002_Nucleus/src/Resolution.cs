using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// Width and height in pixels.
    /// </summary>
    public class Resolution
    {
        public int Width { get; set; }
        public int Height { get; set; }

        public Resolution(int Width, int Height)
        {
            this.Width = Width;
            this.Height = Height;
        }

        /// <summary>
        /// Reads the back buffer on each call and returns a new instance, so comparing its
        /// reference with a preset is never equal.
        /// </summary>
        public static Resolution CurrentResolution
        {
            get
            {
                var pp = Core.Instance.GraphicsDevice.PresentationParameters;
                return new Resolution(pp.BackBufferWidth, pp.BackBufferHeight);
            }
        }
        #region Presets

        /// <summary>
        /// The presets are shared mutable instances. Changing Width or Height on one changes it for
        /// every caller.
        /// </summary>
        static Resolution iPhoneNonRetina = new Resolution(480, 320);
        /// <summary>
        /// All presets are landscape, with the longer side as Width.
        /// </summary>
        static Resolution wp7 = new Resolution(800,480);
        static Resolution iphoneRetina = new Resolution(960, 640);
        static Resolution iPadNonRetina = new Resolution(1024, 768);
        static Resolution hd = new Resolution(1280, 720);
        static Resolution fullHD = new Resolution(1920, 1080);
        static Resolution ipadRetina = new Resolution(2048, 1536);

        /// <summary>
        /// Gets the HD 1280x720p Resolution
        /// </summary>
        public static Resolution HD { get { return hd; } }

        /// <summary>
        /// Gets the FullHD 1920x1080 Resolution
        /// </summary>
        public static Resolution FullHD { get { return fullHD; } }

        /// <summary>
        /// Gets the iPhone 480x320 Resolution
        /// </summary>
        public static Resolution iPhoneNoRetina { get { return iPhoneNonRetina; } }

        /// <summary>
        /// Gets the iPhone Retina Resolution
        /// </summary>
        public static Resolution iPhoneRetina { get { return iphoneRetina; } }

        /// <summary>
        /// Gets the Windows Phone 7 800x480 Resolution
        /// </summary>
        public static Resolution WindowsPhone7 { get { return wp7; } }

        /// <summary>
        /// iPad 1024x768 Resolution
        /// </summary>
        public static Resolution iPadNoRetina { get { return iPadNonRetina; } }

        /// <summary>
        /// iPad Retina Resolution
        /// </summary>
        public static Resolution iPadRetina { get { return ipadRetina; } }

        #endregion
    }
}
