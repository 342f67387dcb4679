using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// One triangle of a World's mesh, with the data the mesh pathfinder walks on.
    /// </summary>
    public class MeshNode
    {
        private World world;
        private bool neighborsCalculated;

        /// <summary>
        /// Unique per node; World and MeshPathfinder key their dictionaries by it.
        /// </summary>
        public string ID { get; private set; }

        public Vector3 Vertex0 { get; private set; }
        public Vector3 Vertex1 { get; private set; }
        public Vector3 Vertex2 { get; private set; }

        /// <summary>
        /// Average of the three vertices.
        /// </summary>
        public Vector3 Center { get; private set; }

        /// <summary>
        /// Unit normal, as TriangleUtil.Normal gives it (clockwise vertices face it).
        /// </summary>
        public Vector3 Normal { get; private set; }

        /// <summary>
        /// Elevation of the normal above the horizontal plane, in degrees: 90 for a floor, 0 for a
        /// wall, -90 for a ceiling.
        /// </summary>
        public float Angle { get; private set; }

        /// <summary>
        /// Sphere around Center that holds the whole triangle.
        /// </summary>
        public BoundingSphere BoundSphere { get; private set; }

        public BoundingBox BoundBox { get; private set; }

        /// <summary>
        /// The world's navigation nodes near this one; filled by CalculeNeighbors.
        /// </summary>
        public List<MeshNode> Neighbors { get; private set; }

        public MeshNode(World world, Vector3 vertex0, Vector3 vertex1, Vector3 vertex2)
        {
            this.world = world;
            this.ID = Guid.NewGuid().ToString();
            this.Vertex0 = vertex0;
            this.Vertex1 = vertex1;
            this.Vertex2 = vertex2;

            // Same arithmetic as TriangleUtil.TriangleMultiply, so its pieces pass World's size
            // check.
            var center = (vertex0 + vertex1 + vertex2) / 3f;
            var radius = Math.Max(Vector3.Distance(center, vertex0),
                Math.Max(Vector3.Distance(center, vertex1), Vector3.Distance(center, vertex2)));
            this.Center = center;
            this.BoundSphere = new BoundingSphere(center, radius);
            this.BoundBox = BoundingBox.CreateFromPoints(new Vector3[] { vertex0, vertex1, vertex2 });

            this.Normal = TriangleUtil.Normal(vertex0, vertex1, vertex2);
            this.Angle = MathHelper.ToDegrees((float)Math.Asin(MathHelper.Clamp(this.Normal.Y, -1f, 1f)));

            this.Neighbors = new List<MeshNode>();
        }

        /// <summary>
        /// Fills Neighbors, once, with the world's navigation nodes whose bounding sphere meets
        /// this node's (nodes sharing a vertex or an edge always do).
        /// </summary>
        public void CalculeNeighbors()
        {
            if (neighborsCalculated)
                return;
            neighborsCalculated = true;

            foreach (var node in world.NavMeshNodes.Values)
            {
                if (node != this && node.BoundSphere.Intersects(this.BoundSphere))
                {
                    Neighbors.Add(node);
                }
            }
        }
    }
}
