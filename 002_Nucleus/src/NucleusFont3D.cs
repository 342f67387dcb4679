using System.Collections.Generic;


namespace Nucleus
{
    /// <summary>
    /// Describes a 3D Nucleus font: its info and its characters.
    /// </summary>
    public class NucleusFont3D
    {
        /// <summary>
        /// Chars maps each character to its atlas entry, and a character that is missing has no
        /// entry at all.
        /// </summary>
        public NucleusFontInfo FontInfo { get; set; }
        /// <summary>
        /// Contains all the chars in the font atlas.
        /// </summary>
        public Dictionary<char, NucleusFontChar3D> Chars { get; set; }


        public NucleusFont3D()
        {
            this.FontInfo = new NucleusFontInfo();
            this.Chars = new Dictionary<char, NucleusFontChar3D>();
        }

    }
}
