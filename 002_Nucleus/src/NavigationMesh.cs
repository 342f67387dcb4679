/*
 * Builds walkable-surface data from a model's triangle lists. Each triangle whose normal points
 * against gravity strongly enough becomes a NavigationMeshNode. A ray cast opposite to gravity
 * from its centre decides whether something is above it: if so, it goes in RoofNodes with that
 * height, otherwise in Nodes. Any triangle whose overhead gap is below minHeight is dropped. Other
 * triangles are kept in Walls only when recordWalls is set. WalkableArea grows to bound every mesh
 * added, and DrawDebug draws the node lists as lines.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    public class NavigationMesh
    {
        protected Vector3 normGravity;
        protected Vector3 gravity;
        protected float minHeight;
        protected float maxHeight;
        protected float? maxY;
        protected int maxChildren;
        protected bool isOptimized;
        protected bool recordWalls;
        public BoundingBox WalkableArea;

        public List<NavigationMeshNode> Nodes;
        public List<NavigationMeshNode> RoofNodes; //Ceilling
        public List<NavigationMeshNode> Walls;

        public Vector3 Gravity
        {
            get { return gravity; }
        }

        public Vector3 NormGravity
        {
            get { return normGravity; }
        }

        /// <summary>
        /// Defaults: gravity straight down along -Y, no minimum headroom, no Y cut-off, and walls
        /// not recorded.
        /// </summary>
        public NavigationMesh(NucleusModelData data)
            : this(data, new Vector3(0, -1, 0), 0, float.MaxValue, null, 8, false)
        {
        }

        protected float walkableComparison = 0.7f;

        public NavigationMesh(NucleusModelData data, Vector3 gravity,
                              float minHeight, float maxHeight, float? maxY, int maxChildren, bool recordWalls)
        {
            // Normalizing a zero vector would not give a direction, and the up test needs one.
            if (gravity == Vector3.Zero)
                throw new Exception("Cannot build Navigation Mesh under no Gravity");
            this.gravity = gravity;
            this.normGravity = Vector3.Normalize(gravity);
            this.minHeight = minHeight;
            this.maxHeight = maxHeight;
            this.maxY = maxY;
            this.maxChildren = maxChildren;
            this.recordWalls = recordWalls;
            AddModel(data);
        }

        protected virtual void AddModel(NucleusModelData data)
        {
            // The lists are created only on the first call, so later AddModel calls add to the
            // same lists.
            if (Nodes == null)
            {
                Nodes = new List<NavigationMeshNode>();
                RoofNodes = new List<NavigationMeshNode>();
                // An empty box, so that the first merge below takes the mesh's own bounds.
                WalkableArea = new BoundingBox(new Vector3(float.MaxValue), new Vector3(float.MinValue));
            }
            if (recordWalls && Walls == null)
                Walls = new List<NavigationMeshNode>();

            for (int i = 0; i < data.MeshData.Count; i++)
            {
                var part = data.MeshData[i];
                AddMesh(part);
            }
        }

        protected virtual void AddMesh(NucleusModelMeshData data)
        {
            var indices = data.Indices.Indices;
            var vertices = data.GetPositionElementData();


            var inverseGravity = -normGravity;

            var wholeBoundingBox = BoundingBox.CreateFromPoints(vertices);
            // Grows WalkableArea over every mesh added.
            WalkableArea = BoundingBox.CreateMerged(WalkableArea, wholeBoundingBox);

            var trianglePoints = new Vector3[3];

            // Indices are read as a triangle list; a final group of fewer than three indices is
            // skipped.
            for (int i = 0; i < indices.Length - 2; i += 3)
            {
                var i0 = indices[i];

                var vertex1 = vertices[i0];
                var vertex2 = vertices[indices[i + 1]];
                var vertex3 = vertices[indices[i + 2]];

                var center = Vector3Util.Average(vertex1, vertex2, vertex3);

                // Triangles whose centre lies above maxY are left out entirely.
                if (maxY.HasValue)
                    if (center.Y > maxY && maxY.HasValue)
                        continue;

                trianglePoints[0] = vertex1;
                trianglePoints[1] = vertex2;
                trianglePoints[2] = vertex3;

                var normal = TriangleUtil.Normal(vertex1, vertex2, vertex3);

                var dot = Vector3.Dot(normal, inverseGravity);

                var boundingBox = BoundingBox.CreateFromPoints(trianglePoints);

                var smallestHeight = float.MaxValue;

                var distanceRay = new Ray(center, inverseGravity);
                var foundNeighbor = false;

                // Casts straight up from each triangle centre against all triangles, which is
                // quadratic in triangle count. The nearest hit gives the roof height.
                for (int j = 0; j < indices.Length - 2; j += 3)
                {
                    var n0 = vertices[indices[j]];
                    var n1 = vertices[indices[j + 1]];
                    var n2 = vertices[indices[j + 2]];

                    float hitTestDistance;
                    if (IntersectionUtil.RayTriangleIntersect(distanceRay, n0, n1, n2, out hitTestDistance))
                    {
                        foundNeighbor = true;
                        if (hitTestDistance < smallestHeight)
                            smallestHeight = hitTestDistance;
                    }
                }

                // Too little headroom, e.g. minHeight 2 with a surface 1.5 above, drops the
                // triangle whatever its slope, before any wall recording.
                if (foundNeighbor && smallestHeight < minHeight)
                    continue;

                var node = new NavigationMeshNode
                {
                    Vertex1 = vertex1,
                    Vertex2 = vertex2,
                    Vertex3 = vertex3,
                    Normal = normal,
                    Center = center,
                    Box = boundingBox

                };

                // 0.5 is cos 60°, so for a unit normal this accepts faces tilted at most 60° from
                // straight up against gravity.
                if (dot > 0.5f)
                {
                    if (foundNeighbor)
                    {
                        node.RoofHeight = smallestHeight;
                        RoofNodes.Add(node);
                    }
                    else
                        Nodes.Add(node);
                }
                else if (recordWalls)
                {
                    Walls.Add(node);
                }
            }

        }

        public virtual void Optimize()
        {
            for (int i = 0; i < Nodes.Count; i++)
            {
                var node = Nodes[i];
            }
        }

        public virtual void DrawDebug()
        {
            var graphics = Core.Instance.GraphicsDevice;

            for (int i = 0; i < Nodes.Count; i++)
            {
                var node = Nodes[i];
                DrawDebugNode(node, Color.Red);
            }

            for (int i = 0; i < RoofNodes.Count; i++)
            {
                var node = RoofNodes[i];
                DrawDebugNode(node, Color.Coral);
            }
        }

        public virtual void DrawDebugNode(NavigationMeshNode node)
        {
            DrawDebugNode(node, Color.Red);
        }

        public virtual void DrawDebugNode(NavigationMeshNode node, Color color)
        {
            if (node == null) return;

            var shape = Core.Instance.RenderManager3D.ShapeDrawer;

            //Draw triangles
            var offset = (-gravity * (maxHeight / 2));

            // Edges are shifted against gravity by half maxHeight times gravity's length. The
            // normal marker starts from the unshifted centre and is ten times the normal's length.
            var a = node.Vertex1 + offset;
            var b = node.Vertex2 + offset;
            var c = node.Vertex3 + offset;

            shape.Submit(a, b, color);
            shape.Submit(b, c, color);
            shape.Submit(a, c, color);

            shape.Submit(node.Center, node.Center + (node.Normal * 10), color);
        }

    }
}
