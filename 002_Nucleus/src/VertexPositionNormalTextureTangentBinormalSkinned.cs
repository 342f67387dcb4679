/*
 * Defines a skinned vertex with position, normal, texture coordinate, tangent, binormal, four
 * blend weights and four blend indices, plus the VertexDeclaration that tells the graphics device
 * where each field sits. The offsets follow the field sizes. Three floats take 12 bytes, so Normal
 * starts at 12, and the 8-byte TextureCoordinate starts at 24. From there Tangent sits at 32,
 * Binormal at 44, the 16-byte BlendWeights at 56 and Indices at 72, for a 76-byte stride.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus {
	public struct VertexPositionNormalTextureTangentBinormalSkinned : IVertexType {
		public VertexPositionNormalTextureTangentBinormalSkinned(Vector3 position, Vector3 normal, Vector2 texCoord, Vector3 tangent, Vector3 binormal, Vector4 blendWeights, byte4 indices) {
			this.Position = position;
			this.Normal = normal;
			this.TextureCoordinate = texCoord;
			this.Tangent = tangent;
			this.Binormal = binormal;
			this.BlendWeights = blendWeights;
			this.Indices = indices;
		}
		public Vector3 Position, Normal;
		public Vector2 TextureCoordinate;
		public Vector3 Tangent, Binormal;
		public Vector4 BlendWeights;
		/// <summary>
		/// The declaration reads Indices as Byte4 at offset 72, so the fields must keep this order
		/// and sizes for the layout to match.
		/// </summary>
		public byte4 Indices;
		VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
		/// <summary>
		/// This field is public and static, so reassigning it changes the layout reported through
		/// IVertexType for every vertex of this type.
		/// </summary>
		public static VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[]{
			new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
			new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
			new VertexElement(32, VertexElementFormat.Vector3, VertexElementUsage.Tangent, 0),
			new VertexElement(44, VertexElementFormat.Vector3, VertexElementUsage.Binormal, 0),
			new VertexElement(56, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0),
			new VertexElement(72, VertexElementFormat.Byte4, VertexElementUsage.BlendIndices, 0)
		});
	}

}
