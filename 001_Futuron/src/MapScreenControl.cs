/*
 * Map panel that starts disabled, holds a Navstar over a map background, and asks the Navstar to
 * enable its map each time the panel is enabled; disabling the panel leaves the Navstar untouched.
 */
using Microsoft.Xna.Framework;
using Nucleus.UI;
using Nucleus.UI.Controls;
using Nucleus;
using Microsoft.Xna.Framework.Input;

namespace Futuron
{
    public class MapScreenControl : UIControl
    {
        public Navstar Navstar;

        public MapScreenControl()
        {
            Enabled = false;
            Navstar = this.AddControl(new Navstar(false));

            OnEnabledChanged += new SetBool(MapScreenControl_OnEnabledChanged);

            BackgroundControl bg = this.AddControl("MapBackground", new BackgroundControl("textures/ui/mapa"));
            bg.Left = 23; bg.Top = 50;
            bg.Width = 352; bg.Height = 177;
        }

        public void MapScreenControl_OnEnabledChanged(bool value)
        {
            if (value)
            {
                Navstar.EnableMap();
            }
        }


    }
}
