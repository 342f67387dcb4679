/*
 * Button of 110 by 18 by default with no normal texture, so only the highlight texture shows when
 * pressed or selected; Value carries any payload.
 */
using Microsoft.Xna.Framework;
namespace Nucleus.UI.Controls
{
    public class ListBoxItem : ButtonControl
    {
        public ListBoxItem()
            : this(110, 18)
        {

        }
        public ListBoxItem(float width, float height)
            : base(width, height)
        {
            ButtonTextureNamePress = "textures\\ui\\quest_select";
            ButtonTextureName = null;
        }
        public object Value
        {
            get;
            set;
        }
    }
}
