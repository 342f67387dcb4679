using System.Collections.Generic;

namespace Nucleus
{
    /// <summary>
    /// A character of a 3D Nucleus font, described by its outline vertices.
    /// </summary>
    public class NucleusFontChar3D
    {
        /// <summary>
        /// The outline vertices of the character.
        /// </summary>
        public List<NucleusFontVertex3D> Vertices { get; set; }

        public NucleusFontChar3D()
        {
            this.Vertices = new List<NucleusFontVertex3D>();
        }
    }
}
