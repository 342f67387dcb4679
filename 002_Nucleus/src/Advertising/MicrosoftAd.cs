/*
 * Puts an XNA DrawableAd behind IAd, passing Bounds through to its DisplayRectangle and Visible to
 * its own Visible flag, with no other state.
 */
namespace Nucleus.Advertising
{
	public class MicrosoftAd : IAd
	{
		public Microsoft.Advertising.Mobile.Xna.DrawableAd Ad;

		public MicrosoftAd(Microsoft.Advertising.Mobile.Xna.DrawableAd ad)
		{
			this.Ad = ad;
		}

		public Microsoft.Xna.Framework.Rectangle Bounds
		{
			get
			{
				return Ad.DisplayRectangle;
			}
			set
			{
				Ad.DisplayRectangle = value;
			}
		}

		public bool Visible
		{
			get
			{
				return Ad.Visible;
			}
			set
			{
				Ad.Visible = value;
			}
		}
	}
}
