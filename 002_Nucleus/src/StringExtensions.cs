using System;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// String helpers: removing characters and fitting text into a width with a SpriteFont or a
    /// NucleusFont. The fitting inserts '\n' before each word that would pass the width, keeping
    /// every character of the text, so the result is never shorter than the text.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The text without any of the given character.
        /// </summary>
        public static string RemoveOcurrences(this string text, char character)
        {
            return text.Replace(character.ToString(), string.Empty);
        }

        /// <summary>
        /// Wraps the text at word boundaries to fit width. A word wider than width keeps a line of
        /// its own.
        /// </summary>
        public static string WrapText(this string text, float width, SpriteFont font)
        {
            return Fit(text, width, s => font.MeasureString(s).X, false);
        }

        public static string WrapText(this string text, float width, NucleusFont font)
        {
            return Fit(text, width, s => font.MeasureString(s).X, false);
        }

        /// <summary>
        /// Breaks the text into lines that fit width: at word boundaries, and inside a word that is
        /// wider than width on its own.
        /// </summary>
        public static string BreakText(this string text, int width, SpriteFont font)
        {
            return Fit(text, width, s => font.MeasureString(s).X, true);
        }

        public static string BreakText(this string text, int width, NucleusFont font)
        {
            return Fit(text, width, s => font.MeasureString(s).X, true);
        }

        private static string Fit(string text, float width, Func<string, float> measure, bool breakWords)
        {
            // Nothing to measure, so an empty text needs no font.
            if (text.Length == 0)
            {
                return text;
            }

            var result = new StringBuilder(text.Length + 8);
            string[] lines = text.Split('\n');

            for (int l = 0; l < lines.Length; l++)
            {
                if (l > 0)
                {
                    result.Append('\n');
                }

                float lineWidth = 0f;
                string[] words = lines[l].Split(' ');
                for (int w = 0; w < words.Length; w++)
                {
                    string word = words[w];
                    float wordWidth = measure(word);

                    if (lineWidth > 0f && lineWidth + wordWidth > width)
                    {
                        result.Append('\n');
                        lineWidth = 0f;
                    }

                    if (breakWords)
                    {
                        // Cuts the longest head that fits (at least one character) until the rest
                        // fits.
                        while (word.Length > 1 && lineWidth + wordWidth > width)
                        {
                            int cut = word.Length - 1;
                            while (cut > 1 && lineWidth + measure(word.Substring(0, cut)) > width)
                            {
                                cut--;
                            }
                            result.Append(word, 0, cut);
                            result.Append('\n');
                            lineWidth = 0f;
                            word = word.Substring(cut);
                            wordWidth = measure(word);
                        }
                    }

                    result.Append(word);
                    lineWidth += wordWidth;

                    if (w < words.Length - 1)
                    {
                        result.Append(' ');
                        lineWidth += measure(" ");
                    }
                }
            }

            return result.ToString();
        }
    }
}
