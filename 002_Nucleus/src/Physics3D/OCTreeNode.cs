using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nucleus.Physics3D
{
    /// <summary>
    /// One box of an OCTree. A node holds its own triangles (welded vertices, three indices and
    /// one plane per triangle) and up to eight child boxes; the builder puts triangles only in
    /// the leaves.
    /// </summary>
    public class OCTreeNode
    {
        /// <summary>
        /// Unique name of the node; every new node gets a new GUID string.
        /// </summary>
        public string ID = Guid.NewGuid().ToString();

        /// <summary>
        /// ID of the parent node, null or empty for the root.
        /// </summary>
        public string ParentID;

        /// <summary>
        /// Position of the node among its siblings; the root with the lowest Index is chosen.
        /// </summary>
        public int Index;

        /// <summary>
        /// Depth in the tree, 0 for the root.
        /// </summary>
        public int Depth;

        /// <summary>
        /// The box the node covers, in the tree's local space.
        /// </summary>
        public BoundingBox Bounds;

        /// <summary>
        /// Middle of Bounds.
        /// </summary>
        public Vector3 Center;

        /// <summary>
        /// Child nodes; empty for a leaf, never null.
        /// </summary>
        public List<OCTreeNode> Children;

        /// <summary>
        /// Vertex positions of the node's triangles; null when the node holds none.
        /// </summary>
        public Vector3[] Vertices;

        /// <summary>
        /// Three indices into Vertices per triangle; null when the node holds none.
        /// </summary>
        public int[] Indices;

        /// <summary>
        /// One plane per triangle, Planes[i] for Indices[i * 3] to Indices[i * 3 + 2], built as
        /// new Plane(v0, v2, v1) so that it faces the front of the triangle.
        /// </summary>
        public Plane[] Planes;

        public OCTreeNode()
        {
            Children = new List<OCTreeNode>();
        }

        /// <summary>
        /// Number of triangles held by this node itself.
        /// </summary>
        private int PolygonCount
        {
            get { return Indices == null ? 0 : Indices.Length / 3; }
        }

        /// <summary>
        /// Adds this node and its descendants that hold triangles and lie in the frustum to
        /// visibleNodeList, with their squared distance from cameraPosition for sorting. With cull
        /// false every node is taken without testing; below a box wholly inside the frustum no
        /// more tests are made.
        /// </summary>
        /// <returns>True if any node was left out</returns>
        public bool FrustumCull(BoundingFrustum frustum, ref Vector3 cameraPosition,
            ref List<VisibleOCTreeNode> visibleNodeList, bool cull)
        {
            bool childCull = cull;
            if (cull)
            {
                ContainmentType containment = frustum.Contains(Bounds);
                if (containment == ContainmentType.Disjoint)
                    return true;
                if (containment == ContainmentType.Contains)
                    childCull = false;
            }

            if (PolygonCount > 0)
                visibleNodeList.Add(new VisibleOCTreeNode(Vector3.DistanceSquared(cameraPosition, Center), this));

            bool culled = false;
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i].FrustumCull(frustum, ref cameraPosition, ref visibleNodeList, childCull))
                    culled = true;
            }
            return culled;
        }

        /// <summary>
        /// Finds the triangle in this node and below it that the ray hits nearest to its origin.
        /// intersection is replaced only by a nearer hit than the one it holds (a default value
        /// holds none).
        /// </summary>
        /// <returns>True if a hit was found here</returns>
        public bool GetIntersectingPolygon(ref Ray ray, ref OCTreeIntersection intersection)
        {
            float? boxDistance = ray.Intersects(Bounds);
            if (!boxDistance.HasValue)
                return false;
            // A box that starts beyond the nearest hit so far cannot hold a nearer one.
            if (intersection.Node != null && boxDistance.Value * boxDistance.Value > intersection.DistanceSquared)
                return false;

            bool found = false;
            int count = PolygonCount;
            for (int i = 0; i < count; i++)
            {
                OCTreeIntersection hit;
                if (IntersectRay(i, ref ray, out hit) &&
                    (intersection.Node == null || hit.DistanceSquared < intersection.DistanceSquared))
                {
                    intersection = hit;
                    found = true;
                }
            }

            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i].GetIntersectingPolygon(ref ray, ref intersection))
                    found = true;
            }
            return found;
        }

        /// <summary>
        /// Adds every triangle in this node and below it that the ray hits within length of its
        /// origin.
        /// </summary>
        /// <returns>True if any was added</returns>
        public bool GetIntersectingPolygons(ref Ray ray, ref float length, ref List<OCTreeIntersection> intersection)
        {
            float? boxDistance = ray.Intersects(Bounds);
            if (!boxDistance.HasValue || boxDistance.Value > length)
                return false;

            bool found = false;
            int count = PolygonCount;
            for (int i = 0; i < count; i++)
            {
                OCTreeIntersection hit;
                if (IntersectRay(i, ref ray, out hit) && hit.IntersectionDepth <= length)
                {
                    intersection.Add(hit);
                    found = true;
                }
            }

            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i].GetIntersectingPolygons(ref ray, ref length, ref intersection))
                    found = true;
            }
            return found;
        }

        /// <summary>
        /// Adds every triangle in this node and below it that the sphere touches. velocityNormal
        /// is the sphere's direction of motion: a triangle's face pushes the sphere back against
        /// it, to the side it comes from, so a center that passed through in one step goes back.
        /// </summary>
        /// <returns>True if any was added</returns>
        public bool GetIntersectingPolygons(ref BoundingSphere sphere, ref Vector3 velocityNormal,
            ref List<OCTreeIntersection> intersection)
        {
            if (!Bounds.Intersects(sphere))
                return false;

            bool found = false;
            int count = PolygonCount;
            for (int i = 0; i < count; i++)
            {
                OCTreeIntersection hit;
                if (IntersectSphere(i, ref sphere, -velocityNormal, out hit))
                {
                    intersection.Add(hit);
                    found = true;
                }
            }

            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i].GetIntersectingPolygons(ref sphere, ref velocityNormal, ref intersection))
                    found = true;
            }
            return found;
        }

        /// <summary>
        /// The same search as for OCTreeIntersection, each hit given as an Intersection.
        /// </summary>
        /// <returns>True if any was added</returns>
        public bool GetIntersectingPolygons(ref BoundingSphere sphere, ref Vector3 velocityNormal,
            ref List<Intersection> intersection)
        {
            List<OCTreeIntersection> hits = new List<OCTreeIntersection>();
            bool found = GetIntersectingPolygons(ref sphere, ref velocityNormal, ref hits);
            for (int i = 0; i < hits.Count; i++)
            {
                intersection.Add(hits[i].ToIntersection());
            }
            return found;
        }

        /// <summary>
        /// Tests the intersection's triangle (its PolygonIndex in this node) again against the
        /// sphere, for example after the sphere was moved, and refreshes the point, normal, depth
        /// and distance. The side of the face it pushes toward stays the one found before, so
        /// velocityNormal is not needed here.
        /// </summary>
        /// <returns>True if the sphere still touches the triangle; otherwise intersection is left
        /// as it was</returns>
        public bool UpdateIntersection(ref OCTreeIntersection intersection, ref BoundingSphere sphere,
            ref Vector3 velocityNormal)
        {
            OCTreeIntersection updated;
            // The side the triangle was first found to push toward is kept.
            if (!IntersectSphere(intersection.PolygonIndex, ref sphere, intersection.IntersectionNormal, out updated))
                return false;
            intersection = updated;
            return true;
        }

        /// <summary>
        /// Adds the leaves (nodes without children) in this node and below it whose box touches
        /// bbox.
        /// </summary>
        /// <returns>True if any was added</returns>
        public bool GetIntersectingNodes(ref BoundingBox bbox, ref List<OCTreeNode> intersection)
        {
            if (!Bounds.Intersects(bbox))
                return false;
            if (Children.Count == 0)
            {
                intersection.Add(this);
                return true;
            }

            bool found = false;
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i].GetIntersectingNodes(ref bbox, ref intersection))
                    found = true;
            }
            return found;
        }

        /// <summary>
        /// Adds the leaves (nodes without children) in this node and below it whose box touches
        /// the sphere.
        /// </summary>
        /// <returns>True if any was added</returns>
        public bool GetIntersectingNodes(ref BoundingSphere sphere, ref List<OCTreeNode> intersection)
        {
            if (!Bounds.Intersects(sphere))
                return false;
            if (Children.Count == 0)
            {
                intersection.Add(this);
                return true;
            }

            bool found = false;
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i].GetIntersectingNodes(ref sphere, ref intersection))
                    found = true;
            }
            return found;
        }

        /// <summary>
        /// Adds every node, inner ones and leaves, in this node and below it whose box touches
        /// bounds, parents before their children.
        /// </summary>
        /// <returns>True if any was added</returns>
        public bool GetAllIntersecting(ref BoundingBox bounds, ref List<OCTreeNode> intersection)
        {
            if (!Bounds.Intersects(bounds))
                return false;
            intersection.Add(this);
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].GetAllIntersecting(ref bounds, ref intersection);
            }
            return true;
        }

        /// <summary>
        /// Adds every node, inner ones and leaves, in this node and below it whose box touches
        /// the sphere, parents before their children.
        /// </summary>
        /// <returns>True if any was added</returns>
        public bool GetAllIntersecting(ref BoundingSphere sphere, ref List<OCTreeNode> intersection)
        {
            if (!Bounds.Intersects(sphere))
                return false;
            intersection.Add(this);
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].GetAllIntersecting(ref sphere, ref intersection);
            }
            return true;
        }

        /// <summary>
        /// Adds every node, inner ones and leaves, in this node and below it whose box the ray
        /// passes through, parents before their children.
        /// </summary>
        /// <returns>True if any was added</returns>
        public bool GetAllIntersecting(ref Ray ray, ref List<OCTreeNode> intersection)
        {
            if (!ray.Intersects(Bounds).HasValue)
                return false;
            intersection.Add(this);
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].GetAllIntersecting(ref ray, ref intersection);
            }
            return true;
        }

        /// <summary>
        /// Ray against one triangle, from either side (Moller-Trumbore). The normal is the
        /// triangle's plane normal turned to face the ray's origin.
        /// </summary>
        private bool IntersectRay(int polygonIndex, ref Ray ray, out OCTreeIntersection hit)
        {
            hit = new OCTreeIntersection();
            Vector3 a = Vertices[Indices[polygonIndex * 3]];
            Vector3 b = Vertices[Indices[polygonIndex * 3 + 1]];
            Vector3 c = Vertices[Indices[polygonIndex * 3 + 2]];

            Vector3 edge1 = b - a;
            Vector3 edge2 = c - a;
            Vector3 p = Vector3.Cross(ray.Direction, edge2);
            float determinant = Vector3.Dot(edge1, p);
            // Zero when the ray runs parallel to the triangle.
            if (determinant == 0)
                return false;
            float inverse = 1f / determinant;

            Vector3 fromA = ray.Position - a;
            float u = Vector3.Dot(fromA, p) * inverse;
            if (u < 0 || u > 1)
                return false;
            Vector3 q = Vector3.Cross(fromA, edge1);
            float v = Vector3.Dot(ray.Direction, q) * inverse;
            if (v < 0 || u + v > 1)
                return false;
            float t = Vector3.Dot(edge2, q) * inverse;
            if (t < 0)
                return false;

            Vector3 normal = Planes[polygonIndex].Normal;
            if (Vector3.Dot(normal, ray.Direction) > 0)
                normal = -normal;

            hit.Node = this;
            hit.PolygonIndex = polygonIndex;
            hit.IntersectionPoint = ray.Position + ray.Direction * t;
            hit.IntersectionNormal = normal;
            hit.DistanceSquared = Vector3.DistanceSquared(ray.Position, hit.IntersectionPoint);
            hit.IntersectionDepth = t;
            hit.IntersectType = OCTreeIntersectionType.Inside;
            return true;
        }

        /// <summary>
        /// Sphere against one triangle. Depth is how far the sphere must move along the normal to
        /// stop touching it. On the triangle's face the normal points to the side of the plane
        /// given by pushSide (the side the sphere comes from), so a center that passed through
        /// the triangle goes back out (depth is then more than the radius); a pushSide along the
        /// plane, zero or NaN keeps the side the center is on.
        /// </summary>
        private bool IntersectSphere(int polygonIndex, ref BoundingSphere sphere, Vector3 pushSide,
            out OCTreeIntersection hit)
        {
            hit = new OCTreeIntersection();
            Vector3 a = Vertices[Indices[polygonIndex * 3]];
            Vector3 b = Vertices[Indices[polygonIndex * 3 + 1]];
            Vector3 c = Vertices[Indices[polygonIndex * 3 + 2]];
            Plane plane = Planes[polygonIndex];

            // Signed distance of the center from the plane, positive on its front.
            float height = plane.DotCoordinate(sphere.Center);
            if (height > sphere.Radius || height < -sphere.Radius)
                return false;

            Vector3 projected = sphere.Center - plane.Normal * height;
            OCTreeIntersectionType type;
            Vector3 closest;
            if (InsideTriangle(projected, a, b, c))
            {
                closest = projected;
                type = OCTreeIntersectionType.Inside;
            }
            else
            {
                closest = ClosestPointOnEdges(sphere.Center, a, b, c, out type);
            }

            Vector3 toCenter = sphere.Center - closest;
            float distanceSquared = toCenter.LengthSquared();
            if (distanceSquared > sphere.Radius * sphere.Radius)
                return false;

            Vector3 normal;
            float depth;
            float distance = (float)Math.Sqrt(distanceSquared);
            if (type == OCTreeIntersectionType.Inside || distance == 0)
            {
                normal = plane.Normal;
                float side = Vector3.Dot(normal, pushSide);
                if (side < 0 || (!(side > 0) && height < 0))
                {
                    normal = -normal;
                    height = -height;
                }
                depth = sphere.Radius - height;
            }
            else
            {
                // Touching an edge or a corner: push straight away from it.
                normal = toCenter / distance;
                depth = sphere.Radius - distance;
            }

            hit.Node = this;
            hit.PolygonIndex = polygonIndex;
            hit.IntersectionPoint = closest;
            hit.IntersectionNormal = normal;
            hit.DistanceSquared = distanceSquared;
            hit.IntersectionDepth = depth;
            hit.IntersectType = type;
            return true;
        }

        /// <summary>
        /// True if point, lying in the plane of a, b, c, is inside the triangle or on its border.
        /// </summary>
        private static bool InsideTriangle(Vector3 point, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 normal = Vector3.Cross(b - a, c - a);
            return Vector3.Dot(Vector3.Cross(b - a, point - a), normal) >= 0
                && Vector3.Dot(Vector3.Cross(c - b, point - b), normal) >= 0
                && Vector3.Dot(Vector3.Cross(a - c, point - c), normal) >= 0;
        }

        /// <summary>
        /// The point on the triangle's border nearest to point; type tells if it is a corner
        /// (Point) or lies along an edge (Edge).
        /// </summary>
        private static Vector3 ClosestPointOnEdges(Vector3 point, Vector3 a, Vector3 b, Vector3 c,
            out OCTreeIntersectionType type)
        {
            bool cornerAB, cornerBC, cornerCA;
            Vector3 onAB = ClosestPointOnSegment(point, a, b, out cornerAB);
            Vector3 onBC = ClosestPointOnSegment(point, b, c, out cornerBC);
            Vector3 onCA = ClosestPointOnSegment(point, c, a, out cornerCA);

            float distanceAB = Vector3.DistanceSquared(point, onAB);
            float distanceBC = Vector3.DistanceSquared(point, onBC);
            float distanceCA = Vector3.DistanceSquared(point, onCA);

            Vector3 closest = onAB;
            bool corner = cornerAB;
            float best = distanceAB;
            if (distanceBC < best)
            {
                closest = onBC;
                corner = cornerBC;
                best = distanceBC;
            }
            if (distanceCA < best)
            {
                closest = onCA;
                corner = cornerCA;
            }

            type = corner ? OCTreeIntersectionType.Point : OCTreeIntersectionType.Edge;
            return closest;
        }

        /// <summary>
        /// The point on the segment from start to end nearest to point; corner is true when it
        /// is one of the ends.
        /// </summary>
        private static Vector3 ClosestPointOnSegment(Vector3 point, Vector3 start, Vector3 end, out bool corner)
        {
            Vector3 segment = end - start;
            float t = Vector3.Dot(point - start, segment) / segment.LengthSquared();
            if (t <= 0)
            {
                corner = true;
                return start;
            }
            if (t >= 1)
            {
                corner = true;
                return end;
            }
            corner = false;
            return start + segment * t;
        }
    }
}
