/*
 * Holds a font's name, line spacing and space width as plain settable properties.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using System.Net.NetworkInformation;
namespace Nucleus
{
    public class NucleusFontInfo
    {
        /// <summary>
        /// Sets nothing, so Name starts null and both numbers start at zero until assigned.
        /// </summary>
        public NucleusFontInfo()
        {
        }
        public string Name { get; set; }
        public int LineSpacing { get; set; }
        public float SpaceWidth { get; set; }
    }
}
