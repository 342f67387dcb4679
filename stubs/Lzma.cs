// Stand-in for the LZMA SDK's coder classes (SevenZip.CoderPropID and
// SevenZip.Compression.LZMA.Encoder/Decoder), of which the repo holds only four interface files.
// The work is handed on to NuGet's SharpCompress. Encoder.Code reports no progress: the
// ICodeProgress that CompressionManager passes is not called.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    public enum CoderPropID
    {
        DictionarySize,
        PosStateBits,
        LitContextBits,
        LitPosBits,
        NumFastBytes,
        MatchFinder,
        Algorithm,
        EndMarker
    }
}

namespace SevenZip.Compression.LZMA
{
    /// <summary>
    /// Raw LZMA encoder. Takes the dictionary size, fast bytes and end marker of the properties
    /// (SharpCompress fixes the rest at the SDK's defaults: lc 3, lp 0, pb 2, bt4).
    /// </summary>
    public class Encoder : ISetCoderProperties, IWriteCoderProperties
    {
        private int dictionarySize = 1 << 22;
        private int numFastBytes = 32;
        private bool endMarker;

        public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
        {
            for (int i = 0; i < propIDs.Length; i++)
            {
                switch (propIDs[i])
                {
                    case CoderPropID.DictionarySize: dictionarySize = (int)properties[i]; break;
                    case CoderPropID.NumFastBytes: numFastBytes = (int)properties[i]; break;
                    case CoderPropID.EndMarker: endMarker = (bool)properties[i]; break;
                }
            }
        }

        private LzmaEncoderProperties Properties()
        {
            return new LzmaEncoderProperties(endMarker, dictionarySize, numFastBytes);
        }

        public void WriteCoderProperties(Stream outStream)
        {
            using (LzmaStream probe = new LzmaStream(Properties(), false, new MemoryStream()))
            {
                byte[] properties = probe.Properties;
                outStream.Write(properties, 0, properties.Length);
            }
        }

        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            using (LzmaStream lzma = new LzmaStream(Properties(), false, outStream))
            {
                inStream.CopyTo(lzma);
            }
        }
    }

    /// <summary>
    /// Raw LZMA decoder.
    /// </summary>
    public class Decoder : ISetDecoderProperties
    {
        private readonly SharpCompress.Compressors.LZMA.Decoder decoder = new SharpCompress.Compressors.LZMA.Decoder();

        public void SetDecoderProperties(byte[] properties)
        {
            decoder.SetDecoderProperties(properties);
        }

        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            decoder.Code(inStream, outStream, inSize, outSize, null);
        }
    }
}
