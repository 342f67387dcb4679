using System;
using System.Collections.Generic;
using System.Linq;

namespace Nucleus
{
    /// <summary>
    /// Static class that provides functionality to read innstances from files (that follow the ISaveFile interface and are constructible).
    /// </summary>
    public static class SaveFile
    {
        /// <summary>
        /// Saves the specified save interface data in the Isolated storage.
        /// </summary>
        /// <param name="save">Interface to save.</param>
        /// <param name="path">Path inside the isolated storage to save it.</param>
        public static void Save(ISaveFile save, string path)
        {
            // Replaces any existing file, creating the parent directory if needed.
            System.IO.IsolatedStorage.IsolatedStorageFile iso = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication();
            if (!iso.DirectoryExists(System.IO.Path.GetDirectoryName(path)))
                iso.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            if (iso.FileExists(path))
                iso.DeleteFile(path);
            var stream = iso.CreateFile(path);
            Save(save, stream);
            // If Save throws, the stream and the store stay open.
            stream.Close(); stream.Dispose(); iso.Dispose();
        }

        /// <summary>
        /// Saves the specified save interface data in the specified stream.
        /// </summary>
        /// <param name="file">Interface to save.</param>
        /// <param name="stream">Stream to save into.</param>
        public static void Save(ISaveFile file, System.IO.Stream stream)
        {
            // The single object is wrapped in a one-item list, and Load reads back element 0.
            var dat = Core.Instance.SerializationManager.AutomaticSerialize(file);
            List<SerializationData> sdata = new List<SerializationData>()
            {
                dat
            };
            BinarySerializationData.Write(sdata, stream);

        }


        /// <summary>
        /// Loads the specified file type from a path.
        /// </summary>
        /// <typeparam name="T">Check the generic constraints</typeparam>
        /// <param name="path">path to the file </param>
        public static T Load<T>(string path) where T : ISaveFile
        {
            var iso = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication();
            // A missing or empty file is replaced with a freshly saved default, so a load always
            // returns an instance.
            if (!iso.FileExists(path))
            {
                //make a default save file
                return MakeDefaultFile<T>(path);
            }
            var stream = iso.OpenFile(path, System.IO.FileMode.Open);

            if (stream.Length == 0)
            {
                stream.Close(); stream.Dispose();
                iso.DeleteFile(path);
                iso.Dispose();
                return MakeDefaultFile<T>(path);
            }

            var ret = Load<T>(stream);
            stream.Close(); stream.Dispose(); iso.Dispose();
            return ret;
        }

        /// <summary>
        /// T needs a public parameterless constructor and must implement ISaveFile, otherwise the
        /// creation or the cast throws.
        /// </summary>
        private static T MakeDefaultFile<T>(string path)
        {
            var type = typeof(T);
            var inst = (ISaveFile)Activator.CreateInstance(type);
            inst.LoadDefault();
            Save(inst, path);
            return (T)inst;
        }

        /// <summary>
        /// Loads the specified file type from a stream.
        /// </summary>
        /// <typeparam name="T">Type to load, must be in the assembly.</typeparam>
        /// <param name="stream">Stream to load from.</param>
        public static T Load<T>(System.IO.Stream stream) where T : ISaveFile
        {
            var data = Core.Instance.SerializationManager.DeserializeAutomatic(stream);
            var ret = (ISaveFile)data[0];
            // EndedLoading runs after deserialization so the instance can rebuild derived state.
            ret.EndedLoading();
            return (T)ret;
        }

    }
}
