/*
 * Holds the three corner points of a triangle in 3D space.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
	public class Triangle3D
	{
		public Vector3 Vertex0;
		public Vector3 Vertex1;
		public Vector3 Vertex2;
	}
}
