using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Nucleus.Physics3D
{
    public class IntermediateOCTreeNode
    {
        public string ID = Guid.NewGuid().ToString();
        public string ParentID { get; set; }

        public BoundingBox Bounds;
        public OCTPoly[] Polys;
        public IntermediateOCTreeNode[] Children;

        public int Depth;
        public int Index;

        /// <summary>
        /// Turns this node and all its descendants into runtime nodes, welding vertices within
        /// WeldDelta and dropping degenerate triangles. Children get this node's ID as their
        /// ParentID.
        /// </summary>
        public OCTreeNode Build(float WeldDelta)
        {
            OCTreeNode t_out = new OCTreeNode();

            t_out.ID = ID;
            t_out.Bounds = Bounds;
            // The center is the box midpoint, e.g. Min (0,0,0) and Max (4,2,6) give (2,1,3).
            t_out.Center = (Bounds.Min + Bounds.Max) * 0.5f;
            t_out.Depth = Depth;
            t_out.Index = Index;

            if (Polys != null && Polys.Length > 0)
            {
                //note this whole process will be very memory intensive (ram)
                /*what it basically does is merge vertices that are close to others,
                 * into one shared vertex, then it stores the vertices and 
                 * merged indices in the node */

                List<Vector3> newVerts = new List<Vector3>();
                List<int> newIndices = new List<int>();

                for (int i = 0; i < Polys.Length; i++)
                {
                    OCTPoly poly = Polys[i];
                    // Every polygon always adds exactly three indices here, so newIndices stays a
                    // multiple of three and triangle i sits at i*3..i*3+2.
                    AddWeldedVertex(poly.Vertex0, newVerts, newIndices, WeldDelta);
                    AddWeldedVertex(poly.Vertex1, newVerts, newIndices, WeldDelta);
                    AddWeldedVertex(poly.Vertex2, newVerts, newIndices, WeldDelta);
                }

                //need to check that the triangle formed by the verts isn't
                //degenerate (i.e. if any two positions match, or
                //if the positions form a straight line).
                List<int> checkedIndices = new List<int>();
                //check for uniqueness
                for (int i = 0; i < newIndices.Count / 3; i++)
                {
                    // Welding can merge corners of one triangle; a triangle is dropped if any two
                    // corners lie within Epsilon squared of each other.
                    if (Vector3.DistanceSquared(newVerts[newIndices[i * 3]],
                                             newVerts[newIndices[i * 3 + 1]]) > MathExtensions.Epsilon &&
                    Vector3.DistanceSquared(newVerts[newIndices[i * 3 + 1]],
                                             newVerts[newIndices[i * 3 + 2]]) > MathExtensions.Epsilon &&
                    Vector3.DistanceSquared(newVerts[newIndices[i * 3 + 2]],
                                             newVerts[newIndices[i * 3]]) > MathExtensions.Epsilon)
                    {
                        //validate that it's not a straight line
                        Plane plane = new Plane(
                            newVerts[newIndices[i * 3]],
                            newVerts[newIndices[i * 3 + 1]],
                            newVerts[newIndices[i * 3 + 2]]);
                        // Collinear points give a zero-length normal, and normalizing that gives
                        // NaN, which marks the triangle as a line.
                        if (!float.IsNaN(plane.Normal.X))
                        {
                            checkedIndices.Add(newIndices[i * 3]);
                            checkedIndices.Add(newIndices[i * 3 + 1]);
                            checkedIndices.Add(newIndices[i * 3 + 2]);
                        }
                    }
                }

                t_out.Indices = checkedIndices.ToArray();
                // Vertices used only by dropped triangles stay in the array; only the index list
                // is filtered.
                t_out.Vertices = newVerts.ToArray();

                //build the plane data while the building, this will save ram too
                t_out.Planes = new Plane[t_out.Indices.Length / 3]; //one plane per triangle
                for (int i = 0; i < t_out.Indices.Length / 3; i++)
                {
                    // The second and third corners are swapped compared with the check above,
                    // which turns the plane's facing the other way.
                    t_out.Planes[i] = new Plane(t_out.Vertices[t_out.Indices[i * 3]],
                        t_out.Vertices[t_out.Indices[(i * 3) + 2]], t_out.Vertices[t_out.Indices[(i * 3) + 1]]);
                }
            }

            if (this.Children != null)
            {
                t_out.Children = new List<OCTreeNode>();

                for (int i = 0; i < this.Children.Length; i++)
                {
                    OCTreeNode cNode = Children[i].Build(WeldDelta);
                    cNode.ParentID = t_out.ID;
                    t_out.Children.Add(cNode);
                }
            }

            return t_out;
        }

        /// <summary>
        /// Linear search for a welded match, so building n vertices costs O(n²). The first vertex
        /// within WeldDelta wins, not the closest one.
        /// </summary>
        protected void AddWeldedVertex(Vector3 polyVert, List<Vector3> newVerts, List<int> newIndices, float WeldDelta)
        {
            int found = -1;

            for (int i = 0; i < newVerts.Count; i++)
            {
                if (MathExtensions.NearlyEqual(newVerts[i], polyVert, WeldDelta))
                {
                    found = i;
                    break;
                }
            }
            if (found != -1)
            {
                //we have already built the vertex
                newIndices.Add(found);
            }
            else
            {
                newVerts.Add(polyVert);
                newIndices.Add(newVerts.Count - 1);
            }
        }
    }

}
