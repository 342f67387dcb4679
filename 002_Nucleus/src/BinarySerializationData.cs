/*
 * Writes and reads lists of SerializationData trees as binary: a seven-char NUCLEUS header, the
 * tree count, then each tree in turn. Each node stores its pair count and child count first, then
 * its key/value strings, then its children recursively, so Read must walk the tree in exactly the
 * same order. Both methods dispose their BinaryWriter or BinaryReader, which also closes the
 * stream passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Nucleus
{
    public static class BinarySerializationData
    {
        public static void Write(List<SerializationData> Data, Stream stream)
        {
            var writer = new BinaryWriter(stream);
            // These ASCII chars take one byte each in the writer's default UTF-8 encoding, so the
            // header is seven bytes.
            writer.Write(new char[] { 'N', 'U', 'C', 'L', 'E', 'U', 'S' });
            writer.Write(Data.Count);
            for (int i = 0; i < Data.Count; i++)
            {
                var data = Data[i];
                WriteList(writer, data);
            }

            writer.Flush();
            writer.Dispose();
        }
        private static void WriteList(BinaryWriter writer, SerializationData data)
        {
            writer.Write(data.Data.Count);
            writer.Write(data.Sub.Count);

            for (int i = 0; i < data.Data.Count; i++)
            {
                var kv = data.Data.ElementAt(i);
                writer.Write(kv.Key);
                // Values are stored through ToString, so they always come back as strings whatever
                // their original type.
                writer.Write(kv.Value.ToString());
            }
            for (int i = 0; i < data.Sub.Count; i++)
            {
                var d = data.Sub[i];
                WriteList(writer, d);
            }
        }

        public static List<SerializationData> Read(Stream stream)
        {
            List<SerializationData> retval = new List<SerializationData>();
            var reader = new BinaryReader(stream);
            var title = new char[7];
            // On a short stream fewer chars may be read; unfilled slots stay '\0' and fail the
            // header check below.
            reader.Read(title,0,7);
            if (title[0] != 'N' || title[1] != 'U' || title[2] != 'C' || title[3] != 'L' || title[4] != 'E' || title[5] != 'U' || title[6] != 'S')
            {
                throw new Exception("Serialization file was not serialized by Nucleus Engine");
            }

            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var newData = new SerializationData();
                retval.Add(newData);
                DeserializeList(reader, newData);
            }
            reader.Dispose();

            return retval;
        }
        private static void DeserializeList(BinaryReader reader, SerializationData data)
        {
            int dataCount = reader.ReadInt32();
            int subCount = reader.ReadInt32();

            for (int i = 0; i < dataCount; i++)
            {
                // Key is read before value because C# evaluates arguments left to right, matching
                // the write order.
                data.AddData(reader.ReadString(), reader.ReadString());
            }
            for (int i = 0; i < subCount; i++)
            {
                // The child node comes from GetNext and is filled recursively; the two counts read
                // above decide how many strings and children follow.
                var subData = data.GetNext();
                DeserializeList(reader, subData);
            }
        }
    }
}
