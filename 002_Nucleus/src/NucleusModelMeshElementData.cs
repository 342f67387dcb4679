using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// One vertex element of a mesh: Array holds one value per vertex, an array typed by Format
    /// (Vector3[] for Vector3, byte4[] for Byte4, and so on) read through IList.
    /// </summary>
    public class NucleusModelMeshElementData
    {
        public System.Collections.IList Array { get; set; }
        public VertexElementUsage Usage { get; set; }
        public VertexElementFormat Format { get; set; }
    }
}
