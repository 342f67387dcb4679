/*
 * Keeps a queue of octree nodes, each with its center, extents and depth, and hands them back in
 * the order they were added. A builder can add child nodes with NodeAdd while it pulls earlier
 * ones with Next, so it works through the tree without recursion. Next stops the walk at a node
 * whose depth equals maxdepth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Nucleus.Physics3D
{
    public class NewNode
    {
        public IntermediateOCTreeNode Node { get; set; }
        public Vector3 Center { get; set; }
        public Vector3 Extends { get; set; }
        public int Depth { get; set; }
    }

    public class OCTreeBuilderManager
    {
        List<NewNode> nodes;
        /// <summary>
        /// Read position in nodes. Entries are never removed, so the list keeps every node that was
        /// ever added.
        /// </summary>
        int indice;
        /// <summary>
        /// The only constructor overwrites this default of 15.
        /// </summary>
        int maxdepth = 15;

        public OCTreeBuilderManager(int maxdepth)
        {
            nodes = new List<NewNode>();
            indice = 0;
            this.maxdepth = maxdepth;
            
        }

        public void NodeAdd(IntermediateOCTreeNode newnode, Vector3 center, Vector3 extents, int depth)
        {
            nodes.Add(new NewNode()
            {
                Node = newnode,
                Center = center, 
                Extends = extents,
                Depth = depth,
            });
        }

        /// <summary>
        /// Returns false in two cases. When the queue is used up, node is null and the other outs
        /// are zero. When the dequeued node is at maxdepth, the outs still describe that node. A
        /// caller must check node for null to tell the two apart.
        /// </summary>
        public bool Next(out IntermediateOCTreeNode node,  out Vector3 center, out Vector3 extents, out int depth)
        {
            if (indice < nodes.Count)
            {
                NewNode newnode = nodes[indice++];

                node = newnode.Node;
                center = newnode.Center;
                extents = newnode.Extends;
                depth = newnode.Depth;

                if (newnode.Depth == maxdepth) return false;

                else return true;
            }

            node = null;
            center = Vector3.Zero;
            extents = Vector3.Zero;
            depth = 0;
            return false;
        }
    }
}
