/*
 * Samples a float from Data at a fixed rate and draws it as a live line graph. Update must run
 * once per frame with Data set, since it reads Data.Data on every sample. Update appends each
 * sample to a rolling list of at most max entries and widens the shared minValue/maxValue bounds.
 * Draw then uses those bounds to scale every sample into a 300x200 black panel, with a vertical
 * axis, tick marks, min and max labels, and segments joining consecutive samples.
 */
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Nucleus.Rendering;

namespace Nucleus
{
    /// <summary>
    /// Debug graph.
    /// </summary>
    public class DebugGraph : INUpdateable
    {
        /// <summary>
        /// Debug Data.
        /// </summary>
        public DebugData Data;

        /// <summary>
        /// Times.
        /// </summary>
        private List<float> times;

        /// <summary>
        /// 60 in 60 FPS.
        /// </summary>
        private float frequency;

        /// <summary>
        /// Time to update.
        /// </summary>
        private float timeToUpdate;

        /// <summary>
        /// Max values of x.
        /// </summary>
        private int max = 120;

        /// <summary>
        /// Max value of y.
        /// </summary>
        private float maxValue;

        /// <summary>
        /// Min value of y.
        /// </summary>
        private float minValue;

        /// <summary>
        /// Time.
        /// </summary>
        private float time;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public DebugGraph()
        {
            frequency = 60;
            // At 60 samples per second this gives about 0.0167 seconds between samples.
            timeToUpdate = 1 /frequency;
            max =  120;
            times = new List<float>();
            minValue = 0;
            // Starting the bounds at 0..10 keeps the range in Draw at 10 or more, so it never
            // divides by zero. The bounds only widen and never shrink back when old samples drop
            // out.
            maxValue = 10;
        }

        /// <summary>
        /// Updates values.
        /// </summary>
        public void Update()
        {
            time += Core.Instance.GameTime.GetElapsedTotalSeconds();

            if (time > timeToUpdate)
            {
                // Resetting to zero instead of subtracting drops the leftover time, so at most one
                // sample is taken per Update call.
                time = 0;

                float val = Data.Data;
                times.Add(val);

                if (val > maxValue)
                    maxValue = val;
                else if (val < minValue)
                    minValue = val;

                if (times.Count > max)
                {
                    // Dropping the oldest sample keeps 120 samples, which is about two seconds of
                    // history at 60 per second.
                    times.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Draws debug.
        /// </summary>
        /// <param name="Drawer"></param>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="font"></param>
        public void Draw(IDrawer2D Drawer, int X, int Y, NucleusFont font)
        {
            int width = 300;
            int height = 200;

            // Background.
            Drawer.DrawRectangle(new Rectangle(X, Y, width, height), Color.Black);
            // On the 200 px panel the plot band runs from 16 px (8%) down to 186 px (93%) below Y.
            float topY = (Y + (height * 0.08f));
            float bottomY = (Y + (height * 0.93f));


            // Graph.
            Vector2 XypointA = new Vector2(X + (width * 0.8f), topY);
            Vector2 Xypoint = new Vector2(XypointA.X, bottomY);
            Drawer.DrawLine(XypointA, Xypoint, Color.White);

            // Graph below and upper.
            float tickStartX = X + (width * 0.75f);
            float tickEndX = X + (width * 0.85f);

            XypointA = new Vector2(tickStartX, topY);
            Xypoint = new Vector2(tickEndX, topY);
            Drawer.DrawLine(XypointA, Xypoint, Color.White);

            XypointA = new Vector2(tickStartX, bottomY);
            Xypoint = new Vector2(tickEndX, bottomY);
            Drawer.DrawLine(XypointA, Xypoint, Color.White);

            // Max value.
            string min = minValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string maxText = maxValue.ToString(System.Globalization.CultureInfo.InvariantCulture);

            Vector2 bottom = font.MeasureString(min);
            Vector2 upper = font.MeasureString(maxText);
            
            // Each label sits 9 px (3% of 300) right of the tick's end and is lifted by half its
            // measured height, so it is centred on its tick.
            Drawer.DrawString(font, maxText, new Vector2(tickEndX + width * 0.03f, topY - (upper.Y / 2)), Color.White);
            Drawer.DrawString(font, min, new Vector2(tickEndX + width * 0.03f, bottomY - (bottom.Y / 2)), Color.White);

            // Draw poitns.
            float wdiv = (width * 0.8f) / max;
            float range = maxValue - minValue;

            // Each sample is joined to the next one.
            for (int i = 0; i < times.Count - 1; i++)
            {
                float dist1 = times[i] - minValue;
                float dist2 = times[i + 1] - minValue;

                float p1 = dist1 / range;
                float p2 = dist2 / range;

                // wdiv is 240/120 = 2 px, so 120 samples span 238 px and stay left of the axis at
                // 240 px. With bounds 0..10, a value of 5 gives p = 0.5, which places the point
                // midway between bottomY and topY.
                Vector2 a = new Vector2(X + (i * wdiv), FloatUtil.Lerp(bottomY, topY, p1));
                Vector2 c = new Vector2(X + (i * wdiv) + wdiv, FloatUtil.Lerp(bottomY, topY, p2));

                Drawer.DrawLine(a, c, Color.White);
            }
        }
    }
}
