using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// The indices of a mesh, always held as Int32; Size is the width they take in the index
    /// buffer.
    /// </summary>
    public class NucleusIndicesData
    {
        public int[] Indices { get; set; }
        public IndexElementSize Size { get; set; }
    }
}
