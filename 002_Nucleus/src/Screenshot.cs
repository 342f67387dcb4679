/*
 * A Texture2D sized to the back buffer whose constructor copies the back buffer's current pixels
 * into it, so each instance is a snapshot taken at construction.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// A texture filled from the back buffer. 
    /// </summary>
    public class Screenshot : Texture2D
    {
        public Screenshot()
            : base(Core.Instance.GraphicsDevice,
                   Core.Instance.GraphicsDevice.PresentationParameters.BackBufferWidth,
                   Core.Instance.GraphicsDevice.PresentationParameters.BackBufferHeight)
        {
            GraphicsDevice gd = Core.Instance.GraphicsDevice;
            PresentationParameters p = gd.PresentationParameters;

            // One Color per pixel: a 1280x720 back buffer gives 921,600 entries, matching the size
            // passed to the base constructor.
            Color[] backBuffer = new Color[p.BackBufferWidth * p.BackBufferHeight];
            Core.Instance.GraphicsDevice.GetBackBufferData<Color>(backBuffer);
            this.SetData<Color>(backBuffer);
        }
    }
}
