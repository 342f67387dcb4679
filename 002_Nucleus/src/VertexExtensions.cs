/*
 * Builds and inspects XNA vertex declarations. CreateVertexElems turns VertexMeta descriptions
 * into VertexElement arrays, and the two nested vertex structs get their layouts from it. The
 * extension methods look up element offsets and sizes within a declaration's stride, and the byte
 * width of an index buffer's entries.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
namespace Nucleus
{
	public static class VertexExtensions
	{
		/// <summary>
		/// Not an IVertexType, so its layout is reached only through GetVertexDeclaration: one
		/// Vector3 at offset 0, 12 bytes.
		/// </summary>
		public struct VertexPosition
		{
			public static readonly VertexElement[] VertexElements = VertexExtensions.CreateVertexElems(
				new VertexMeta(VertexElementFormat.Vector3, VertexElementUsage.Position)
			);

			public static VertexDeclaration GetVertexDeclaration()
			{
				return new VertexDeclaration(VertexElements);
			}

			public Vector3 Position;

			public VertexPosition(Vector3 Position)
			{ this.Position = Position; }
		}

		public struct VertexPositionNormal : IVertexType
		{
			/// <summary>
			/// The normal starts at 12, right after the position's three 4-byte floats, giving a
			/// 24-byte vertex.
			/// </summary>
			public static readonly VertexElement[] VertexElements = VertexExtensions.CreateVertexElems(
					new VertexMeta(VertexElementFormat.Vector3, VertexElementUsage.Position),
					new VertexMeta(VertexElementFormat.Vector3, VertexElementUsage.Normal) { Offset = 12 }
				);

			public static VertexDeclaration GetVertexDeclaration()
			{
				return new VertexDeclaration(VertexElements);
			}

			public Vector3 Position;
			public Vector3 Normal;

			public VertexPositionNormal(Vector3 Position, Vector3 Normal)
			{
				this.Position = Position;
				this.Normal = Normal;
			}

			/// <summary>
			/// Each access builds a new VertexDeclaration.
			/// </summary>
			VertexDeclaration IVertexType.VertexDeclaration
			{
				get { return GetVertexDeclaration(); }
			}
		}

		public static VertexDeclaration CreateDeclaration(this GraphicsDevice GraphicsDevice, params VertexMeta[] elementList)
		{
			return new VertexDeclaration(CreateVertexElems(elementList));
		}

		public static VertexDeclaration CreateDeclaration(this GraphicsDevice GraphicsDevice, VertexElement[] elems)
		{
			return new VertexDeclaration(elems);
		}

		/// <summary>
		/// When several elements share the usage the last one wins; -1 means none matched. Use the
		/// overload below to pick by usage index.
		/// </summary>
		public static int GetVertexElementOffset(this VertexDeclaration decl, VertexElementUsage usage)
		{
			int offset = -1;

			foreach (var elem in decl.GetVertexElements())
			{
				if (elem.VertexElementUsage == usage)
				{
					offset = elem.Offset;
				}
			}
			return offset;
		}

		public static int GetVertexElementOffset(this VertexDeclaration decl, VertexElementUsage usage, int usageIndex)
		{
			int offset = -1;

			foreach (var elem in decl.GetVertexElements())
			{
				if (elem.VertexElementUsage == usage && elem.UsageIndex == usageIndex)
				{
					offset = elem.Offset;
				}
			}
			return offset;
		}

		/// <summary>
		/// Size is the gap to the next element when that one has the same usage index, else the
		/// rest of the stride. For VertexPositionNormal, element 0 gives 12 - 0 = 12 and element 1
		/// gives 24 - 12 = 12; an index past the end gives 0.
		/// </summary>
		public static int GetVertexElementSize(this VertexDeclaration decl, int elementIndex)
		{
			int size = 0;

			var elements = decl.GetVertexElements();
			if (elements.Length > elementIndex)
			{
				var currentElement = elements[elementIndex];
				int index = -1;
				if (elements.Length > elementIndex + 1)
				{
					var nextElement = elements[elementIndex + 1];
					if (nextElement.UsageIndex == currentElement.UsageIndex)
						index = elementIndex + 1;
				}

				if (index != -1)
				{
					size = elements[index].Offset - currentElement.Offset;
				}
				else
				{
					size = decl.VertexStride - currentElement.Offset;
				}
			}
			return size;
		}

		/// <summary>
		/// Only the first element is checked; a declaration with no elements throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static System.Boolean IsPositionDecl(this VertexDeclaration decl)
		{
			return decl.GetVertexElements()[0].VertexElementUsage == Microsoft.Xna.Framework.Graphics.VertexElementUsage.Position;
		}

		public static System.Boolean IsNormalDecl(this VertexDeclaration decl)
		{
			return decl.GetVertexElements()[0].VertexElementUsage == Microsoft.Xna.Framework.Graphics.VertexElementUsage.Normal; ;
		}

		public static int GetIndexBufferElementSize(this IndexBuffer ib)
		{
			// 32-bit indices take 4 bytes, 16-bit ones 2.
			if (ib.IndexElementSize == IndexElementSize.ThirtyTwoBits)
			{
				return 4;
			}
			else
			{
				return 2;
			}
		}

		public static VertexElement[] CreateVertexElems(params VertexMeta[] elementList)
		{
			var elems = new VertexElement[elementList.Length];
			for (int i = 0; i < elementList.Length; i++)
			{
				var element = elementList[i];
				// VertexElement is a struct, so each array slot is filled in place. Offsets are
				// copied, not computed, so every VertexMeta after the first must carry its own;
				// Stream is not copied.
				elems[i].VertexElementFormat = element.Format;
				elems[i].VertexElementUsage = element.Usage;
				elems[i].UsageIndex = element.UsageIndex;
				elems[i].Offset = element.Offset;
			}
			return elems;
		}

	}
}
