/*
 * Samples a DebugData value at most sixty times a second and draws it as a vertical bar against a
 * scale labelled with the smallest and largest values seen so far. Update advances a timer with
 * the core's game time, then stores the latest sample and widens the running min and max. Draw
 * reads only those stored fields. Data must be assigned before Update runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;
using System.Globalization;
using Nucleus.Rendering;


namespace Nucleus
{
    public class DebugBarGraph : INUpdateable
    {
        public int Width = 50;
        public int Height = 200;
        public int BarWidth = 15;

        public DebugData Data;

		private float frequency;
		private float timeToUpdate;
        private float data;
        
		/// <summary>
		/// Both start at zero, so the scale always includes zero even when every sample is positive
		/// or every sample is negative.
		/// </summary>
		private float maxValue;
		private float minValue;

        private float time;

        public DebugBarGraph()
        {
            frequency = 60f;
			timeToUpdate = 1.0f / frequency;
        }

        public void Update()
        {
		    time += Core.Instance.GameTime.GetElapsedTotalSeconds();

		    if (time > timeToUpdate)
		    {
		        // Resetting to zero instead of subtracting the interval drops any leftover time,
		        // so samples can arrive slightly less often than the set frequency.
		        time = 0f;

                data = Data.Data;

		        if (data > maxValue)
		        {
		            maxValue = data;
		        }
		        else if (data < minValue)
		        {
		            minValue = data;
		        }
		    }
		}
		public void Draw(IDrawer2D Drawer, int X, int Y, NucleusFont font)
		{
			Rectangle backBox = new Rectangle(X, Y, Width, Height);

            Drawer.DrawRectangle(backBox, Color.Black);

			// The scale runs from 8% to 93% of the box height; with Y 0 and Height 200 that is 16
			// to 186.
			float UpperLineY = Y + (Height * 0.08f);
			float LowerLineY = Y + (Height * 0.93f);

			Vector2 Vert1 = new Vector2(X + (Width * 0.8f), UpperLineY);
			Vector2 Vert2 = new Vector2(Vert1.X, LowerLineY);

			Drawer.DrawLine(Vert1, Vert2, Color.White);

			float XScale1 = X + (Width * 0.75f);
			float XScale2 = X + (Width * 0.85f);

			Vert1 = new Vector2(XScale1, UpperLineY);
			Vert2 = new Vector2(XScale2, UpperLineY);
            
            Drawer.DrawLine(Vert1, Vert2, Color.White);

			Vert1 = new Vector2(XScale1, LowerLineY);
			Vert2 = new Vector2(XScale2, LowerLineY);

			Drawer.DrawLine(Vert1, Vert2, Color.White);

            string minString = minValue.ToString(CultureInfo.InvariantCulture);
            string maxString = maxValue.ToString(CultureInfo.InvariantCulture);

            Vector2 minLength = font.MeasureString(minString);
            Vector2 maxLength = font.MeasureString(maxString);

            Drawer.DrawString(font, maxString, new Vector2(XScale2 + Width * 0.03f, UpperLineY - maxLength.Y / 2), Color.White);
            Drawer.DrawString(font, minString, new Vector2(XScale2 + Width * 0.03f, LowerLineY - minLength.Y / 2), Color.White);
	

			float difference = maxValue - minValue;

			// Where the sample falls between min and max, for example data 5 with min 0 and max 10
			// gives 0.5.
			float divided = (data - minValue) / difference;

			// Subtracting the upper line turns the position into the bar's height above the lower
			// line.
			float lerpedPosition = FloatUtil.Lerp(UpperLineY, LowerLineY, divided) - UpperLineY;

            // Drawing the box.
			int intPos = (int)lerpedPosition;

            // The bar grows upward from the lower line: with a 16 to 186 scale and fraction 0.5
            // its height is 85, so its top sits at 101.
            Rectangle bar = new Rectangle(RectangleUtil.CenterRectangleX(BarWidth, backBox.Width) + backBox.X, (int)LowerLineY - intPos , BarWidth, intPos);

			Drawer.DrawRectangle(bar, Color.White);
		        

		}
    }
}
