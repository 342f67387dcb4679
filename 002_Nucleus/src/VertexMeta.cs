/*
 * Describes one vertex element for VertexExtensions.CreateVertexElems: format, usage, usage index,
 * byte offset and stream number. Constructors set format and usage, plus stream or usage index in
 * some overloads. None of them sets Offset, which stays 0 unless assigned, as VertexPositionNormal
 * does for its normal.
 */
using Microsoft.Xna.Framework.Graphics;
namespace Nucleus
{
	public class VertexMeta
	{
		public short Stream;
		public short Offset;

		public VertexElementFormat Format;
		public VertexElementUsage Usage;
		public int UsageIndex;
		
		public VertexMeta(VertexElementFormat format, VertexElementUsage usage)
		{
			this.Format = format;
			this.Usage = usage;
		}

		public VertexMeta(VertexElementFormat format, VertexElementUsage usage,  byte usageIndex)
		{
			this.Format = format;
			this.Usage = usage;
			this.UsageIndex = usageIndex;
		}

		public VertexMeta(short stream, VertexElementFormat format, VertexElementUsage usage)
		{
			this.Stream = stream;
			this.Format = format;
			this.Usage = usage;
		}

		public VertexMeta(short stream, VertexElementFormat format, VertexElementUsage usage, byte usageIndex)
		{
			this.Stream = stream;
			this.Format = format;
			this.Usage = usage;
			this.UsageIndex = usageIndex;
		}

		public VertexMeta(VertexElementFormat format, VertexElementUsage usage, int usageIndex)
		{
			this.Format = format;
			this.Usage = usage;
			this.UsageIndex = usageIndex;
		}
	}

}
