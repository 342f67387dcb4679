/*
 * Holds one drawable piece of a model: its vertex and index buffers, effect, draw ranges, bounds
 * and a world matrix. The Model constructor takes the world matrix from the absolute transform of
 * the given bone, so the mesh sits where that bone places it in the model. The parameterless
 * constructor starts at identity. Dispose releases the vertex buffer, index buffer and effect, so
 * anything shared with another mesh is disposed along with this one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus {
	public class NucleusModelMesh : IDisposable {
		public NucleusModelMesh() {
			this.World = Matrix.Identity;
		}
		public NucleusModelMesh(Model model, int boneParentIndex) {
			Matrix[] transforms = new Matrix[model.Bones.Count];
			// CopyAbsoluteBoneTransformsTo fills each entry with that bone's transform combined
			// with all its parents', so the array needs one slot per bone and boneParentIndex must
			// be within it.
			model.CopyAbsoluteBoneTransformsTo(transforms);
			this.World = transforms[boneParentIndex];
		}
		public Matrix World { get; set; }


		public RenderingMaterial Material { get; set; }

		private VertexBuffer vertexBuffer;
		public VertexBuffer VertexBuffer { get { return vertexBuffer; } set { vertexBuffer = value; } }
		
		private IndexBuffer indexBuffer;
		public IndexBuffer IndexBuffer { get { return indexBuffer; } set { indexBuffer = value; } }
		
		private Effect effect;
		public Effect Effect { get { return effect; } set { effect = value; } }
		
		public int NumVertices { get; set; }
		public int PrimitiveCount { get; set; }
		public int StartIndex { get; set; }
		public int VertexOffset { get; set; }
		private int boneParentIndex;
		public int BoneParentIndex { get { return boneParentIndex; } set { boneParentIndex = value; } }
		
		private BoundingSphere boundingSphere;
		public BoundingSphere BoundingSphere { get { return boundingSphere; } set { boundingSphere = value; } }
		
		private BoundingBox boundingBox;
		public BoundingBox BoundingBox { get { return boundingBox; } set { boundingBox = value; } }
		public object Tag { get; set; }

		protected bool disposed = false;
		/// <summary>
		/// The disposed flag turns repeated calls into no-ops, and the lock stops two threads from
		/// disposing the buffers twice.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			lock (this) {
				if (!this.disposed) {
					// Only an explicit Dispose call releases the GPU resources; with disposing
					// false only the flag is set.
					if (disposing) {
						if (VertexBuffer != null) { VertexBuffer.Dispose(); }
						if (IndexBuffer != null) { IndexBuffer.Dispose(); }
						if (Effect != null) { Effect.Dispose(); }
					}
					disposed = true;
				}
			}
		}
		public virtual void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
