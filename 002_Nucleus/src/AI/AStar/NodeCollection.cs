/*
 * Maps grid points to nodes. Clone builds a new map keyed by each node's own Point rather than the
 * original key, and Add throws if two nodes share a Point.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Nucleus.AI.AStar
{
    public class NodeCollection : Dictionary<Point, Node>
    {
    
        public NodeCollection Clone()
        {
            NodeCollection nc = new NodeCollection();
            for (int i = 0; i < Values.Count; i++)
            {
                var value = System.Linq.Enumerable.ElementAt(this.Values, i);
                nc.Add(value.Point, value);
            }
            return nc;
        }
    }
}
