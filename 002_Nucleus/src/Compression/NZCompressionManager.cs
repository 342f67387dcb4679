using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Nucleus.Compression
{
    /// <summary>
    /// Run-length compression for the NZ compression type. Every run of at least MinimumRun equal
    /// bytes becomes an NZCompressionRule (Start in the original data, Value, Times); the other
    /// bytes are kept as they are. The output, written with BinaryWriter, is: string name, int32
    /// rule count, per rule int32 Start, byte Value, int32 Times, then int32 count of the kept
    /// bytes and those bytes in their original order.
    /// </summary>
    public static class NZCompressionManager
    {
        /// <summary>
        /// A rule takes 9 bytes, so only runs longer than that are worth one.
        /// </summary>
        public const int MinimumRun = 10;

        /// <summary>
        /// Reads inStream from its current position to its end. outStream is left open.
        /// </summary>
        public static void CompressStream(string name, Stream inStream, Stream outStream)
        {
            byte[] input;
            using (var memory = new MemoryStream())
            {
                inStream.CopyTo(memory);
                input = memory.ToArray();
            }

            var rules = new List<NZCompressionRule>();
            var kept = new MemoryStream();

            int i = 0;
            while (i < input.Length)
            {
                int run = 1;
                while (i + run < input.Length && input[i + run] == input[i])
                    run++;

                if (run >= MinimumRun)
                    rules.Add(new NZCompressionRule() { Start = i, Value = input[i], Times = run });
                else
                    kept.Write(input, i, run);

                i += run;
            }

            using (var writer = new BinaryWriter(outStream, Encoding.UTF8, true))
            {
                writer.Write(name);
                writer.Write(rules.Count);
                for (int r = 0; r < rules.Count; r++)
                {
                    writer.Write(rules[r].Start);
                    writer.Write(rules[r].Value);
                    writer.Write(rules[r].Times);
                }
                writer.Write((int)kept.Length);
                writer.Write(kept.GetBuffer(), 0, (int)kept.Length);
            }
        }
    }
}
