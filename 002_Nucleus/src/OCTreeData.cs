using System.Collections.Generic;
using Nucleus.Physics3D;

namespace Nucleus
{
    /// <summary>
    /// The octree of a model, with the file position of each of its nodes for on-demand reading.
    /// </summary>
    public class OCTreeData
    {
        /// <summary>
        /// The tree the nodes are added to. It starts empty (not loaded) until nodes are read.
        /// </summary>
        public OCTree OCTree;

        /// <summary>
        /// Where each node starts in the model stream, keyed by node ID.
        /// </summary>
        public Dictionary<string, OCTreeIndice> OCTreeIndices;

        public OCTreeData()
        {
            OCTree = new OCTree();
            OCTreeIndices = new Dictionary<string, OCTreeIndice>();
        }
    }
}
