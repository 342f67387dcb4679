/*
 * Adds a Write extension method to BinaryWriter that takes an OCTree.
 */
using Nucleus.Physics3D;

namespace Nucleus {
	public static class OCTreeProcessor {
		public static void Write (this System.IO.BinaryWriter writer, OCTree octree){
		}
	}
}
