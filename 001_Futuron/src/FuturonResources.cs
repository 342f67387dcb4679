/*
 * Holds a global ads flag and treats the game as installed once the content manager reports the
 * main model archive extracted.
 */
using Nucleus;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.UI.Controls;

namespace Futuron
{
    public static class FuturonResources
    {
        public static bool ShowAds = true;

        public static bool IsGameInstalled()
        {
            var contentManager = Core.Instance.ContentManager;

            return contentManager.IsNucleusModelExtracted("models\\newseth2013\\newseth2013.7z");
        }
    }
}
