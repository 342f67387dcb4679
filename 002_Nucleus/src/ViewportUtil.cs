using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
	public static class ViewportUtil
	{
		public static Vector2 GetHalfPixel(Viewport viewport)
		{
			return new Vector2(0.5f / viewport.Width, 0.5f / viewport.Height);
		}

		/// <summary>
		/// Gives scale factors from original to new viewport; with keepRatio, BarSize holds both
		/// letterbox bars together on one axis and the other stays 0.
		/// </summary>
		public static Vector2 GetFactor(Viewport original, Viewport newOne, bool keepRatio, out Point BarSize)
		{
			if (keepRatio)
			{
				float widthP = (float)original.Width / (float)newOne.Width;
				float heightP = (float)original.Height / (float)newOne.Height;

				if (widthP > heightP)
				{
					int newWidth = (int)(original.Height / widthP);

					// E.g. 800x480 onto 400x400: widthP 2 beats heightP 1.2, 480/2 = 240, so the
					// bars are 400-240 = 160 high together, 80 each.
					int BarHeight = System.Math.Abs(newOne.Height - newWidth);
					BarSize = new Point(0, BarHeight);
				}
				else
				{
					int newHeight = (int)(original.Width / heightP);

					int BarWidth = System.Math.Abs(newOne.Width - newHeight);
					BarSize = new Point(BarWidth, 0);
				}

				float widthFactor = ((float)newOne.Width - (float)BarSize.X) / (float)original.Width;
				float heightFactor = ((float)newOne.Height - (float)BarSize.Y) / (float)original.Height;

				return new Vector2(widthFactor, heightFactor);
			}
			else
			{
				float widthFactor = (float)newOne.Width / (float)original.Width;
				float heightFactor = (float)newOne.Height / (float)original.Height;

				BarSize = new Point(0,0);

				return new Vector2(widthFactor, heightFactor);
			}
		}
	}
}
