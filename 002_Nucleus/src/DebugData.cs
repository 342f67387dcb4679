/*
 * Holds one labelled float value for debug display, with the visualization to use, a decimal count
 * and a free Tag object. Both value constructors default to two decimals.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    public class DebugData
    {
        public float Data;
        public string Title;
        public DebugDataVisualization Visualization;
        public int DecimalCases;

        public object Tag;

        /// <summary>
        /// Leaves DecimalCases at 0 and Visualization at its enum default.
        /// </summary>
        public DebugData() { }

        public DebugData(float data, string title)
        {
            this.Data = data;
            this.Title = title;
            this.Visualization = DebugDataVisualization.PlainText;
            this.DecimalCases = 2;
        }
        public DebugData(float data, string title, DebugDataVisualization vis)
        {
            this.Data = data;
            this.Title = title;
            this.Visualization = vis;
            this.DecimalCases = 2;
        }
    }

}
