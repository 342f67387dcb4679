/*
 * Saves and loads an UpdateFile, a dictionary of UpdateFileInfo by name, through the core
 * serialization manager.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Nucleus
{
    public class UpdateFile
    {
        [NSerialize]
        public Dictionary<string, UpdateFileInfo> Files { get; set; }

        public UpdateFile()
        {
            Files = new Dictionary<string, UpdateFileInfo>();
        }

        public static void Serialize(UpdateFile up, Stream stream)
        {
            SerializationData data = Core.Instance.SerializationManager.AutomaticSerialize(up);
            // The binary writer takes a list, so the single object is wrapped in a one-element
            // list.
            List<SerializationData> datastring = new List<SerializationData>();
            datastring.Add(data);

            BinarySerializationData.Write(datastring, stream);
        }

        public static UpdateFile Deserialize(Stream stream)
        {
            List<object> o = Core.Instance.SerializationManager.DeserializeAutomatic(stream);

            if (o.Count == 0)
            {
                throw new Exception("No data on Stream");
            }
            else
            {
                // Only the first deserialized object is returned; the cast throws
                // InvalidCastException if it is not an UpdateFile.
                return (UpdateFile)o[0];
            }
        }
    }
}
