/*
 * Wraps a mesh node with a parent link for tracing a path back; ID is copied from the node once,
 * at construction.
 */
namespace Nucleus
{
    /// <summary>
    /// Used for pathfinding.
    /// </summary>
    public class MeshPath
    {
        private string id;


        public MeshPath Parent { get; set; }
        public MeshNode Node { get; set; }

        public string ID
        {
            get { return id; }
        }

        public MeshPath(MeshNode node)
        {
            this.Node = node;
            this.id = node.ID;
        }
    }
}
