/*
 * A UIControl with no members of its own; everything comes from the base class.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
namespace Nucleus.UI
{
	public class UIControlManager : UIControl
	{
		public UIControlManager()
		{
		}
	}
}
