using System;
using Microsoft.Xna.Framework;

namespace Nucleus.Physics3D
{
    /// <summary>
    /// A hit of a ray or a sphere on one polygon of an OCTreeNode. A default value (Node null,
    /// IntersectType None, DistanceSquared 0) means no hit.
    /// </summary>
    public struct OCTreeIntersection : IComparable<OCTreeIntersection>
    {
        /// <summary>
        /// The node holding the polygon.
        /// </summary>
        public OCTreeNode Node;

        /// <summary>
        /// The polygon's number in the node: its corners are Indices[PolygonIndex * 3] to
        /// Indices[PolygonIndex * 3 + 2] and its plane is Planes[PolygonIndex].
        /// </summary>
        public int PolygonIndex;

        /// <summary>
        /// For a ray, where it meets the polygon; for a sphere, the polygon's point closest to
        /// the sphere's center.
        /// </summary>
        public Vector3 IntersectionPoint;

        /// <summary>
        /// Unit vector pointing away from the polygon toward the side the ray or sphere comes
        /// from; moving along it takes a sphere out of the polygon.
        /// </summary>
        public Vector3 IntersectionNormal;

        /// <summary>
        /// Squared distance from the ray origin, or from the sphere's center, to
        /// IntersectionPoint.
        /// </summary>
        public float DistanceSquared;

        /// <summary>
        /// For a ray, the distance along it to the hit; for a sphere, how far it sinks into the
        /// polygon along IntersectionNormal.
        /// </summary>
        public float IntersectionDepth;

        /// <summary>
        /// Whether the sphere touches the polygon's face, one of its edges or one of its corners.
        /// </summary>
        public OCTreeIntersectionType IntersectType;

        /// <summary>
        /// Nearest first: a smaller DistanceSquared sorts before a larger one.
        /// </summary>
        public int CompareTo(OCTreeIntersection other)
        {
            return DistanceSquared.CompareTo(other.DistanceSquared);
        }

        /// <summary>
        /// The general physics form of this hit; Tag keeps this OCTreeIntersection, so
        /// Intersection.GetOCTreeIntersection returns it.
        /// </summary>
        public Intersection ToIntersection()
        {
            Intersection intersection = new Intersection();
            intersection.Position = IntersectionPoint;
            intersection.Normal = IntersectionNormal;
            intersection.Depth = IntersectionDepth;
            intersection.Tag = this;
            return intersection;
        }
    }
}
