using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// Keeps a capped, scrolling log of text lines in memory.
    /// </summary>
    public class DefaultConsoleManager : IConsoleManager
    {
        public List<String> Lines { get; protected set; }

        public DefaultConsoleManager()
        {
            this.Lines = new List<string>();
        }

        public void Reset()
        {
        }

        public void WriteLine(String line)
        {
            this.Lines.Add(line);
            // Drops the oldest lines once the cap is passed, so the list holds at most MaxLines
            // entries, 64 by default.
            while (this.Lines.Count > MaxLines)
            {
                this.Lines.RemoveAt(0);
            }
        }

        public void Draw()
        {
            if (!this.Enabled) return;
        }

        public void SpriteDraw()
        {
            return;
        }

        /// <summary>
        /// Lines is null after this, so WriteLine must not be called after Dispose.
        /// </summary>
        public void Dispose()
        {
            this.Lines.Clear();
            this.Lines = null;
        }

        /// <summary>
        /// Lowering MaxLines trims nothing at once; the next WriteLine trims the lines to it.
        /// </summary>
        private int maxLines = 64;

        public int MaxLines
        {
            get { return maxLines; }
            set { maxLines = value; }
        }

        private bool enabled;

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
    }

}
