using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Nucleus
{
	/// <summary>
	/// This class describes a vertex format,
	/// containing a position, normal, texture coordinates, and tangent/binormal.
	/// </summary>
	public struct VertexPositionNormalTextureTangentBinormal : IVertexType
	{
		// Struct members

		public Vector3 Position;
		public Vector3 Normal;
		public Vector2 TextureCoordinate;
		public Vector3 Tangent;
		public Vector3 Binormal;

		/// <summary>
		/// Different types of vertex elements can be combined into a
		/// VertexDeclaration describing the layout of a graphics resource.
		/// </summary>
		public static VertexDeclaration VertexDeclaration = new VertexDeclaration(
			new VertexElement(0, VertexElementFormat.Vector3,
				VertexElementUsage.Position, 0),
			new VertexElement(12, VertexElementFormat.Vector3,
				VertexElementUsage.Normal, 0),
			new VertexElement(24, VertexElementFormat.Vector2,
				VertexElementUsage.TextureCoordinate, 0),
			new VertexElement(32, VertexElementFormat.Vector3,
				VertexElementUsage.Tangent, 0),
	        new VertexElement(44, VertexElementFormat.Vector3,
				VertexElementUsage.Binormal, 0)
	    );

		public VertexPositionNormalTextureTangentBinormal(Vector3 position, Vector3 normal, Vector2 texCoord, Vector3 tangent, Vector3 binormal)
		{
			Position = position;
			Normal = normal;
			TextureCoordinate = texCoord;
			Tangent = tangent;
			Binormal = binormal;
		}


		VertexDeclaration IVertexType.VertexDeclaration
		{
			get { return VertexDeclaration; }
		}
	}
}
