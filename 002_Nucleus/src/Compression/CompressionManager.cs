/*
 * Compresses or decompresses a stream according to the chosen CompressionType. The LZMA path
 * writes a 5-byte coder property header, then an 8-byte little-endian size, then the encoded data.
 * Decompress reads the same layout back, so the two methods must stay in step.
 */
using System;
using System.Text;
using System.IO;
using SevenZip;

namespace Nucleus.Compression
{
    public static class CompressionManager
    {
        public static void CompressStream(CompressionType type, Stream inStream, Stream outStream, object tag)
        {
            switch (type)
            {
                case CompressionType.NZ: NZCompressionManager.CompressStream("file", inStream, outStream);
                break;

                case CompressionType._7zip:
				// Dictionary of 2^23 bytes, 8 MiB.
				int dictionary = 1 << 23;
				int posStateBits = 2;
				int litContextBits = 3; // for normal files
				int litPosBits = 0;
				int algorithm = 2;
				int numFastBytes = 128;

				string mf = "bt4";
				bool eos = true;

				bool stdInMode = false;
                // Each ID pairs with the entry at the same position in properties, so the two
                // arrays must keep the same order.
                CoderPropID[] propIDs = 
					{
						CoderPropID.DictionarySize,
						CoderPropID.PosStateBits,
						CoderPropID.LitContextBits,
						CoderPropID.LitPosBits,
						CoderPropID.Algorithm,
						CoderPropID.NumFastBytes,
						CoderPropID.MatchFinder,
						CoderPropID.EndMarker
					};
				object[] properties = 
					{
						dictionary,
						posStateBits,
						litContextBits,
						litPosBits,
						algorithm,
						numFastBytes,
						mf,
						eos
					};

				SevenZip.Compression.LZMA.Encoder encoder = new SevenZip.Compression.LZMA.Encoder();
				encoder.SetCoderProperties(propIDs, properties);
				encoder.WriteCoderProperties(outStream);
                long fileSize;
				// eos is always true here, so the size field is -1, with all eight bytes 0xFF, and
				// the decoder stops at the end marker instead of at a byte count.
				if (eos || stdInMode)
					fileSize = -1;
				else
					fileSize = inStream.Length;
				for (int i = 0; i < 8; i++)
					outStream.WriteByte((Byte)(fileSize >> (8 * i)));
                // tag doubles as an optional progress callback; a tag of any other type is passed
                // on as null.
                if (tag is SevenZip.ICodeProgress)
                    encoder.Code(inStream, outStream, -1, -1, (SevenZip.ICodeProgress)tag);
                else
				    encoder.Code(inStream, outStream, -1, -1, null);
			break;

            }
        }

        public static void Decompress(CompressionType type, Stream inStream, Stream outStream)
        {
            switch (type)
            {
                case CompressionType._7zip:

                SevenZip.Compression.LZMA.Decoder decoder = new SevenZip.Compression.LZMA.Decoder();

                byte[] properties = new byte[5];
                if (inStream.Read(properties, 0, 5) != 5)
                    throw new Exception("input .lzma is too short");
                decoder.SetDecoderProperties(properties);

                Int64 outSize = 0;
                for (int i = 0; i < 8; i++)
                {
                    int v = inStream.ReadByte();
                    if (v < 0)
                        throw new Exception("Can't Read 1");
                    // Rebuilds the size written by CompressStream, lowest byte first; 0xFF in all
                    // eight bytes gives -1.
                    outSize |= ((Int64)(Byte)v) << (8 * i);
                }
                // Everything after the 13-byte header is compressed data, so inStream must support
                // Length and Position.
                long compressedSize = inStream.Length - inStream.Position;
                decoder.Code(inStream, outStream, compressedSize, outSize, null);
            break;
            }

        }
    }
}
