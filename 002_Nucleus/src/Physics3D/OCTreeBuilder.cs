using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Nucleus;

namespace Nucleus.Physics3D
{
    /// <summary>
    /// Splits triangle soup into an octree. Each node keeps the triangles clipped to its box, and
    /// nodes are subdivided until they are small enough or deep enough.
    /// </summary>
    public class OCTreeBuilder
    {
        public int MaxDepth;
        private OCTreeBuilderManager buildManager;
        /// <summary>
        /// Corner directions for the eight children. Each one is scaled by half the parent's
        /// extents to give the child's center.
        /// </summary>
        protected readonly Vector3[] NodeOffsets =
        {
            //these are like which corner of the root node are we making the child octant node in
            Vector3.Up+Vector3.Forward+Vector3.Left,
            Vector3.Up+Vector3.Forward+Vector3.Right,
            Vector3.Up+Vector3.Backward+Vector3.Left,
            Vector3.Up+Vector3.Backward+Vector3.Right,

            Vector3.Down+Vector3.Forward+Vector3.Left,
            Vector3.Down+Vector3.Forward+Vector3.Right,
            Vector3.Down+Vector3.Backward+Vector3.Left,
            Vector3.Down+Vector3.Backward+Vector3.Right
        };


        protected readonly Vector3[] PlaneOffsets =
        {
            //these are used to find the points on each extent to cross with its normal to create a plane
            Vector3.Forward,
            Vector3.Backward,
            Vector3.Left,
            Vector3.Right,
            Vector3.Up,
            Vector3.Down
        };

        /// <summary>
        /// Each normal points back into the box from the matching face point in PlaneOffsets, so
        /// the "front" of every plane is the inside of the box.
        /// </summary>
        protected readonly Vector3[] PlaneNormals =
        {
            Vector3.Backward,
            Vector3.Forward,
            Vector3.Right,
            Vector3.Left,
            Vector3.Down,
            Vector3.Up
        };
        protected int MaxPolygonsPerNode = 600;
        protected int MaxSubdivisions = 15;
        protected bool MakeSquare = true;
        protected float WeldDelta = 0.00015f;
        protected float ExpandBoundsFactor = 0.05f; //this is to make the bounding box slightly bigger so that the very edges will fit inside them

        public OCTreeBuilder(int maxPolygonsPerNode, int maxSubdivisions, int maxDepth, bool makeSquare, float weldDelta, float expandBoundsFactor)
        {
            MaxPolygonsPerNode = maxPolygonsPerNode;
            MaxSubdivisions = maxSubdivisions;
            MakeSquare = makeSquare;
            WeldDelta = weldDelta;
            ExpandBoundsFactor = expandBoundsFactor;
            MaxDepth = maxDepth;
        }

        public OCTreeBuilder(int maxPolygonsPerNode)
        {
            MaxPolygonsPerNode = maxPolygonsPerNode;
        }

        public OCTreeBuilder(int maxPolygonsPerNode, int maxSubdivisions)
        {
            MaxPolygonsPerNode = maxPolygonsPerNode;
            MaxSubdivisions = maxSubdivisions;
        }

        public OCTreeBuilder()
        { }

        protected static BoundingBox CalculateBounds(OCTPoly[] polyList)
        {
            Vector3 extremeMin = Vector3.One * float.MaxValue;
            Vector3 extremeMax = Vector3.One * float.MinValue;
            for (int i = 0; i < polyList.Length; i++)
            {
                OCTPoly n3poly = polyList[i];
                Vector3.Min(ref extremeMin, ref n3poly.Vertex0, out extremeMin);
                Vector3.Max(ref extremeMax, ref n3poly.Vertex0, out extremeMax);
                Vector3.Min(ref extremeMin, ref n3poly.Vertex1, out extremeMin);
                Vector3.Max(ref extremeMax, ref n3poly.Vertex1, out extremeMax);
                Vector3.Min(ref extremeMin, ref n3poly.Vertex2, out extremeMin);
                Vector3.Max(ref extremeMax, ref n3poly.Vertex2, out extremeMax);
            }
            return new BoundingBox(extremeMin, extremeMax);
        }

        public OCTree Build(Model model)
        {
            Vector3[] verts;
            int[] indices;
            model.GetVerticesAndIndices(out verts, out indices);
            return Build(verts, indices);
        }

        public OCTree Build(NucleusModel model)
        {
            Vector3[] verts;
            int[] indices;
            NucleusModel.GetVerticesAndIndices(model, out verts, out indices);
            return Build(verts, indices);
        }

        public OCTree Build(Vector3[] vertices, int[] indices) 
        {
            lock (this)
            {
                buildManager = new OCTreeBuilderManager(MaxDepth);
                List<OCTPoly> polys = new List<OCTPoly>();
                // Trailing indices that do not fill a whole triangle are ignored. Negative indices
                // are folded to positive values by Math.Abs.
                for (int i = 0; i < indices.Length / 3; i++)
                {
                    int index = Math.Abs(indices[i * 3]);
                    Vector3 vertex1 = vertices[index];
                    int index2 = Math.Abs(indices[i * 3 + 1]);
                    Vector3 vertex2 = vertices[index2];
                    int index3 = Math.Abs(indices[i * 3 + 2]);
                    Vector3 vertex3 = vertices[index3];
                    polys.Add(new OCTPoly(vertex1,vertex2,vertex3));
                }
                OCTPoly[] polyList = polys.ToArray();
                BoundingBox extents = CalculateBounds(polyList); ;

                Vector3 center = (extents.Max + extents.Min) * .5f;
                Vector3 ex = extents.Max - center;

                // Cubic bounds keep every child an equal cube. For example, half-extents of
                // (4,1,2) become (4,4,4).
                if (MakeSquare)
                {
                    float maxExtent = ex.X;
                    if (ex.Y > maxExtent) maxExtent = ex.Y;
                    if (ex.Z > maxExtent) maxExtent = ex.Z;
                    ex.X = ex.Y = ex.Z = maxExtent;
                }
                // With the default factor of 0.05, a half-extent of 4 becomes 4.2, so vertices on
                // the boundary are not clipped away.
                ex += ex * ExpandBoundsFactor;
                extents.Min = center - ex;
                extents.Max = center + ex;
                IntermediateOCTreeNode root = new IntermediateOCTreeNode();
                root.Bounds = extents;
                RecursiveBuild(root, polyList, center, ex, 0);

                return new OCTree() { Root = root.Build(WeldDelta) };
            }
        }

        

        private void RecursiveBuild(IntermediateOCTreeNode node, OCTPoly[] PolyList, Vector3 center, Vector3 extents, int depth)
        {
            // Works iteratively: children are queued on buildManager, and Next hands back the next
            // node to process until the queue is empty. A node Next may not subdivide (it sits at
            // MaxDepth) still comes back, to become a leaf.
            bool mayDivide = true;
            do
            {
                node.Depth = depth;

                Plane[] planes = {
				MathExtensions.PlaneFromPointNormal(center + PlaneOffsets[0] * extents, PlaneNormals[0]),
				MathExtensions.PlaneFromPointNormal(center + PlaneOffsets[1] * extents, PlaneNormals[1]),
				MathExtensions.PlaneFromPointNormal(center + PlaneOffsets[2] * extents, PlaneNormals[2]),
				MathExtensions.PlaneFromPointNormal(center + PlaneOffsets[3] * extents, PlaneNormals[3]),
				MathExtensions.PlaneFromPointNormal(center + PlaneOffsets[4] * extents, PlaneNormals[4]),
				MathExtensions.PlaneFromPointNormal(center + PlaneOffsets[5] * extents, PlaneNormals[5])
			};

                OCTPoly[] newPolyList = new OCTPoly[PolyList.Length];
                for (int i = 0; i < PolyList.Length; i++)
                {
                    newPolyList[i] = new OCTPoly(PolyList[i]);
                }
                // Clips every triangle against all six box planes in turn, keeping only the part
                // that lies inside this node.
                for (int p = 0; p < planes.Length; p++)
                {
                    List<OCTPoly> finalpolys = new List<OCTPoly>();
                    for (int i = 0; i < newPolyList.Length; i++)
                    {
                        int numPolys;
                        OCTPoly[] PolyOutList = new OCTPoly[2];
                        Split(newPolyList[i], planes[p], ref PolyOutList, out numPolys);
                        for (int j = 0; j < numPolys; j++)
                        {
                            Plane testPlane = new Plane(PolyOutList[j].Vertex0, PolyOutList[j].Vertex1, PolyOutList[j].Vertex2);
                            // Drops degenerate slivers whose plane normal comes out as NaN.
                            if (float.IsNaN(testPlane.Normal.X) == false)
                            {
                                finalpolys.Add(PolyOutList[j]);
                            }
                        }
                    }
                    newPolyList = new OCTPoly[finalpolys.Count];
                    for (int i = 0; i < finalpolys.Count; i++)
                    {
                        newPolyList[i] = new OCTPoly(finalpolys[i]);
                    }



                }
                // A node becomes a leaf when it has few enough triangles or has reached
                // MaxSubdivisions or MaxDepth. Otherwise it keeps nothing itself and hands its area
                // to eight children.
                if (newPolyList.Length <= MaxPolygonsPerNode || depth >= MaxSubdivisions || !mayDivide)
                {
                    node.Polys = new OCTPoly[newPolyList.Length];
                    if (newPolyList.Length > 0)
                    {
                        for (int i = 0; i < newPolyList.Length; i++)
                        {
                            node.Polys[i] = new OCTPoly(newPolyList[i]);
                        }
                    }
                }
                else
                {
                    node.Children = new IntermediateOCTreeNode[8];
                    for (int i = 0; i < 8; i++)
                    {
                        node.Children[i] = new IntermediateOCTreeNode();
                        node.Children[i].Index = i;
                        Vector3 poffset = extents * 0.5f;
                        Vector3 pcenter = center + NodeOffsets[i] * poffset;
                        node.Children[i].Bounds = new BoundingBox(pcenter - poffset, pcenter + poffset);

                        buildManager.NodeAdd(node.Children[i], pcenter, poffset, depth + 1);
                    }
                }
            } while ((mayDivide = buildManager.Next(out node, out center, out extents, out depth)) || node != null);
        }

        /// <summary>
        /// Keeps the part of the triangle on or in front of the plane. The output is 0, 1 or 2
        /// triangles, and newPolys must have room for two.
        /// </summary>
        private void Split(OCTPoly poly, Plane p, ref OCTPoly[] newPolys, out int numPolys)
        {
            ///1. Classify point as in front, behind or straddling.

            ///2. If front, PosEdge( v0, v1 ) is empty... return v0 and v1.

            ///3. if back, NegEdges( v0, v1 ) is empty... return v0 and v1.

            ///4. Otherwise classify as front or back and return all 3 (the vertices and 
            /// the calculated intersection point) as a list of 3d points.
            numPolys = 0;
            float result1 = p.DotCoordinate(poly.Vertex0);
            // Distances within 0.00001 of the plane count as lying on it, so near-coplanar
            // vertices do not produce tiny slivers.
            if (Math.Abs(result1) < 0.00001)
                result1 = 0;

            float result2 = p.DotCoordinate(poly.Vertex1);
            if (Math.Abs(result2) < 0.00001)
                result2 = 0;

            float result3 = p.DotCoordinate(poly.Vertex2);
            if (Math.Abs(result3) < 0.00001)
                result3 = 0;

            ///normal of poly (needed it twice)
            Vector3 normal = MathExtensions.NormalFromPoints(poly.Vertex0, poly.Vertex1, poly.Vertex2);

            if (result1 > 0 && result2 > 0 && result3 > 0) //in the front, done
            {
                newPolys[0] = new OCTPoly(poly.Vertex0, poly.Vertex1, poly.Vertex2);
                numPolys = 1;
                return;
            }
            if (result1 < 0 && result2 < 0 && result3 < 0) //in the back
            {
                numPolys = 0;
                return;
            }
            // A triangle lying on the plane is kept only if its normal faces the front side.
            if (result1 == 0 && result2 == 0 && result3 == 0)
            {
                //this one is on the plane, the normals will tell us where it will go
                float result = p.DotNormal(normal);
                if (result >= 0) //front
                {
                    newPolys[0] = new OCTPoly(poly.Vertex0, poly.Vertex1, poly.Vertex2);
                    numPolys = 1;
                    return;
                }
                else
                {
                    numPolys = 0;
                    return;
                }
            }

            //it intercects somewhere, so create a list of the points that are still on it's side
            Vector3[] newPositions = new Vector3[4];
            //counts the number of points
            int j = 0;
            //classify vertices by side
            for (int i = 0; i < 3; i++)
            {
                Vector3 NextEdgePos = poly.GetVertex(i + 1 > 2 ? 0 : i + 1);
                Vector3 ThisEdgePos = poly.GetVertex(i);
                //calcuate the distance between the point and the plane
                float res1 = p.DotCoordinate(ThisEdgePos);
                if (Math.Abs(res1) < 0.00001)
                    res1 = 0;

                float res2 = p.DotCoordinate(NextEdgePos);

                if (Math.Abs(res2) < 0.00001)
                    res2 = 0;

                //if the  point is on the front side then add it to the list
                if (res1 >= 0) newPositions[j++] = (ThisEdgePos);

                //edge intersects the plane
                if ((res2 <= 0 && res1 > 0) || (res2 >= 0 && res1 < 0))
                {
                    Vector3 position = Vector3.Zero;
                    if(LineSegmentIntersectsPlane(ThisEdgePos, NextEdgePos, p, ref position))
                    {
                        newPositions[j++] = position;
                    }
                }
            }
            //return the verts in the front
            if (j == 3 || j == 4) //it makes a quad or tri
            {
                newPolys[0] = new OCTPoly(newPositions[0], newPositions[1], newPositions[2]);
                numPolys = 1;
                if (j == 4)
                {
                    newPolys[1] = new OCTPoly(newPositions[0], newPositions[2], newPositions[3]);
                    numPolys = 2;
                }
                return;
            }
            return;
        }

        /// <summary>
        /// Finds where the segment from v1 to v2 crosses the plane. It only succeeds strictly
        /// before v2, and a zero-length segment normalizes to NaN and never hits.
        /// </summary>
        private bool LineSegmentIntersectsPlane(Vector3 v1, Vector3 v2, Plane plane, ref Vector3 pos)
        {
            Vector3 distance = v2 - v1;
            float dist = distance.Length();
            Vector3 normalizedDistance = Vector3.Normalize(distance);
            Ray r = new Ray(v1, normalizedDistance);
            float? result = r.Intersects(plane);
            if(result.HasValue)
            {
                if (result.Value < dist)
                {
                    pos = r.Position + r.Direction * result.Value;
                    return true;
                }
            }
            return false;
        }
    }
}
