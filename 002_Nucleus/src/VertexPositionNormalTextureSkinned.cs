using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
	/// <summary>
	/// A skinned vertex: position, normal, texture coordinate, four bone indices and their four
	/// weights. The layout fits MonoGame's SkinnedEffect (BlendIndices as Byte4, BlendWeight as
	/// Vector4).
	/// </summary>
	public struct VertexPositionNormalTextureSkinned : IVertexType
	{
		public Vector3 Position;
		public Vector3 Normal;
		public Vector2 TexCoord;
		public byte4 Indices;
		public Vector4 BlendWeights;

		VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }

		/// <summary>
		/// Offsets follow the field order and sizes above: 12, 12, 8, 4 and 16 bytes, a stride of
		/// 52 bytes.
		/// </summary>
		public static VertexDeclaration VertexDeclaration = new VertexDeclaration(
			new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
			new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
			new VertexElement(32, VertexElementFormat.Byte4, VertexElementUsage.BlendIndices, 0),
			new VertexElement(36, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0)
		);
	}
}
