using System;
using Microsoft.Xna.Framework;
#pragma warning disable 0169
#pragma warning disable 0649

namespace Nucleus.Physics3D
{
	/// <summary>
	/// a structure that stores information about a visible OCTree node
	/// </summary>
	public struct VisibleOCTreeNode : IComparable<VisibleOCTreeNode>
	{
		/// <summary>
		/// default constructor
		/// </summary>
		/// <param name="distSquared">distance squared</param>
		/// <param name="node">node</param>
		public VisibleOCTreeNode(float distSquared, OCTreeNode node)
		{
			this.DistanceSquared = distSquared;
			this.Node = node;
		}
		/// <summary>
		/// distance squared from the camera
		/// </summary>
		public float DistanceSquared;
		/// <summary>
		/// the node
		/// </summary>
		public OCTreeNode Node;

		/// <summary>
		/// Ascending by distance, so sorting puts the nearest node first.
		/// </summary>
		public int CompareTo(VisibleOCTreeNode other)
		{
			if (this.DistanceSquared > other.DistanceSquared)
				return 1;
			else if (this.DistanceSquared < other.DistanceSquared)
				return -1;
			else
				return 0;
		}
	}

	/// <summary>
	/// a structure that stores information about an octree intersection
	/// </summary>
	public struct Intersection : IComparable<Intersection>
	{
		/// <summary>
		/// the position
		/// </summary>
		public Vector3 Position {get;set;}
		/// <summary>
		/// the normal
		/// </summary>
		public Vector3 Normal {get;set;}
		/// <summary>
		/// the depth
		/// </summary>
		public float Depth {get;set;}
		/// <summary>
		/// the tag (may be null)
		/// </summary>
		public object Tag {get;set;}
		public IPhysicObject3D Object { get; set; }


		public int CompareTo(Intersection other)
		{
			// Reversed order: a larger Depth compares as smaller, so sorting puts the deepest
			// intersection first.
			if (this.Depth < other.Depth)
				return 1;
			else if (this.Depth > other.Depth)
				return -1;
			else
				return 0;
		}
		/// <summary>
		/// quick way to get the OC Tree intersection
		/// </summary>
		/// <returns>the OC Tree intersection stored in tag</returns>
		public OCTreeIntersection GetOCTreeIntersection()
		{
			// Throws if Tag holds another type; a null Tag cannot unbox to a struct.
			return (OCTreeIntersection)Tag;
		}
	}

}
