/*
 * Loads Nucleus model files (.nm) from disk, optionally from a 7z archive next to them, and builds
 * NucleusModel objects from the parsed data. Every load branch ends in NucleusModelProcessor.Read
 * on a stream, paired with a NucleusFileStream that records the file name and mode. Only the
 * load-to-memory branch stores the decompressed stream in that record. The other compressed branch
 * reuses an extracted .nm file on disk or creates one from the archive. LoadNucleusModel repeats
 * these branches itself and then picks a skinned or plain vertex type; MakeNucleusModel makes the
 * same choice for data that is already loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using Nucleus.Compression;

namespace Nucleus
{
    /// <summary>
    /// Pairs a SetObject2 callback with a state object so both can be passed around as one value.
    /// </summary>
    public struct OnLoadHolder
    {
        public SetObject2 OnLoad;
        public object State;

        public OnLoadHolder(SetObject2 onload, object state)
        {
            this.OnLoad = onload;
            this.State = state;
        }
    }

    public class NucleusModelReaderWin : INucleusModelReader
    {
        /// <summary>
        /// Convenience overload that runs the full load and discards the NucleusFileStream.
        /// </summary>
        public NucleusModelData LoadNucleusModelData(string path, NucleusModelLoadOptions options)
        {
            NucleusModelData data; NucleusFileStream str;
            LoadNucleusModelData(path, options, out data, out str);
            return data;
        }

        /// <summary>
        /// Same as the four-argument overload, but only the model data is handed back.
        /// </summary>
        public void LoadNucleusModelData(string path, NucleusModelLoadOptions options, out NucleusModelData data)
        {
            NucleusFileStream str;
            LoadNucleusModelData(path, options, out data, out str);
        }

        public void LoadNucleusModelData(string path, NucleusModelLoadOptions options, out NucleusModelData data, out NucleusFileStream str)
        {
            // Normalizes the path against the content manager with the ".nm" extension before any
            // file checks, so the branches below all use the fixed path.
            Core.Instance.ContentManager.GetFixedPath(path, ".nm", out path);

            if (options.Compressed)
            {
                // Drops the last three characters and appends ".7z", which assumes a
                // three-character ".nm" ending; for example, "Models/ship.nm" becomes
                // "Models/ship.7z".
                string uncompressedPath = path.Remove(path.Length - 3, 3) + ".7z";

                if (options.IfCompressedLoadToMemory)
                {
                    // Checks only the archive: this branch never looks at an extracted .nm file,
                    // even if one exists.
                    if (File.Exists(uncompressedPath))
                    {
                        var decompressedStream = new MemoryStream();

                        using(var fs = new FileStream(uncompressedPath, FileMode.Open))
                        {
                            CompressionManager.Decompress(CompressionType._7zip, fs, decompressedStream);
                        }

                        // Decompression leaves the position at the end of the stream, so it must
                        // be rewound or Read would see no bytes.
                        decompressedStream.Position = 0;

                        // The MemoryStream is not disposed here because it is handed on through
                        // str.Stream below.
                        data = NucleusModelProcessor.Read(path, decompressedStream, options);
                        

                        str = new NucleusFileStream();
                        str.FileName = path;
                        str.FileMode = FileMode.Open;
                        str.Stream = decompressedStream;
                    }
                    else
                    {
                        // The exception carries the archive path, not the .nm path.
                        throw new FileNotFoundException(uncompressedPath);
                    }
                }
                else
                {
                    // An existing .nm file is treated as an earlier extraction and read directly,
                    // without checking it against the archive.
                    if (File.Exists(path))
                    {
                        using (var fs = new FileStream(path, FileMode.Open))
                        {
                            data = NucleusModelProcessor.Read(path, fs, options);
                        }

                        // Here the file stream is already closed, so Stream is left unset and only
                        // the name and mode are recorded.
                        str = new NucleusFileStream();
                        str.FileName = path;
                        str.FileMode = FileMode.Open;

                        return;
                    }
                    else
                    {
                        if (File.Exists(uncompressedPath))
                        {
                            using (var fs = new FileStream(uncompressedPath, FileMode.Open))
                            {
                                // FileMode.Create creates the .nm file, or truncates it if
                                // present, so the extracted file stays on disk for later loads.
                                using (var decompressedStream = new FileStream(path, FileMode.Create))
                                {
                                    CompressionManager.Decompress(CompressionType._7zip, fs, decompressedStream);
                                }
                            }

                            // The file is reopened for reading only after the writing stream has
                            // been disposed, so all decompressed bytes are on disk first.
                            using (var tfs = new FileStream(path, FileMode.Open))
                            {
                                data = NucleusModelProcessor.Read(path, tfs, options);
                            }

                            str = new NucleusFileStream();
                            str.FileName = path;
                            str.FileMode = FileMode.Open;

                            return;
                        }
                        else
                        {
                            throw new FileNotFoundException(uncompressedPath);
                        }
                    }
                }
            }
            else
            {
                // Uncompressed load: if the file is missing, the FileStream constructor throws
                // rather than a FileNotFoundException raised here.
                using (var fs = new FileStream(path, FileMode.Open))
                {
                    data = NucleusModelProcessor.Read(path, fs, options);
                }

                str = new NucleusFileStream();
                str.FileName = path;
                str.FileMode = FileMode.Open;
            }
        }

        public NucleusModel LoadNucleusModel(string path, NucleusModelLoadOptions options)
        {

            NucleusModel model;
            LoadNucleusModel(path, options, out model);
            return model;
        }

        /// <summary>
        /// Unlike LoadNucleusModelData, this does not call GetFixedPath, so the path must already
        /// be complete and include the ".nm" extension.
        /// </summary>
        public void LoadNucleusModel(string path, NucleusModelLoadOptions options, out NucleusModel model)
        {
            NucleusModelData data = null;
            NucleusFileStream nucleusFileStream = null;

            if (options.Compressed)
            {
                // Same archive-path rule as above: the last three characters are replaced, so
                // "Content/ship.nm" maps to "Content/ship.7z".
                string uncompressedPath = path.Remove(path.Length - 3, 3) + ".7z";

                if (options.IfCompressedLoadToMemory)
                {
                    if (File.Exists(uncompressedPath))
                    {
                        var decompressedStream = new MemoryStream();

                        using (var fs = new FileStream(uncompressedPath, FileMode.Open))
                        {
                            CompressionManager.Decompress(CompressionType._7zip, fs, decompressedStream);
                        }

                        decompressedStream.Position = 0;

                        // The name given to Read has the content root and one separator removed;
                        // with root "Content" and path "Content/ship.nm", eight characters go and
                        // "ship.nm" remains. The path must therefore start with the root plus one
                        // separator.
                        data = NucleusModelProcessor.Read(path.Remove(0, Core.Instance.ContentManager.RootDirectory.Length + 1), decompressedStream, options);

                        nucleusFileStream = new NucleusFileStream();
                        // FileName keeps the full path, while Read received the root-relative
                        // name.
                        nucleusFileStream.FileName = path; 
                        nucleusFileStream.FileMode = FileMode.Open;
                        // The open MemoryStream is passed on inside the NucleusFileStream so the
                        // model can keep reading from it.
                        nucleusFileStream.Stream = decompressedStream;
                    }
                    else
                    {
                        throw new FileNotFoundException(uncompressedPath);
                    }
                }
                else
                {
                    // An existing extracted .nm file takes priority over the archive in this mode.
                    if (File.Exists(path))
                    {
                        using (var fs = new FileStream(path, FileMode.Open))
                        {
                            data = NucleusModelProcessor.Read(path.Remove(0, Core.Instance.ContentManager.RootDirectory.Length + 1), fs, options);
                        }

                        nucleusFileStream = new NucleusFileStream();
                        nucleusFileStream.FileName = path;
                        nucleusFileStream.FileMode = FileMode.Open;
                    }
                    else
                    {
                        if (File.Exists(uncompressedPath))
                        {
                            using (var fs = new FileStream(uncompressedPath, FileMode.Open))
                            {
                                // Writes the extracted .nm next to the archive, replacing any
                                // partial file, so the next load takes the File.Exists(path)
                                // branch instead.
                                using (var decompressedStream = new FileStream(path, FileMode.Create))
                                {
                                    CompressionManager.Decompress(CompressionType._7zip, fs, decompressedStream);
                                }
                            }

                            using (var tfs = new FileStream(path, FileMode.Open))
                            {
                                data = NucleusModelProcessor.Read(path.Remove(0, Core.Instance.ContentManager.RootDirectory.Length + 1), tfs, options);
                            }

                            nucleusFileStream = new NucleusFileStream();
                            nucleusFileStream.FileName = path;
                            nucleusFileStream.FileMode = FileMode.Open;
                        }
                        else
                        {
                            throw new FileNotFoundException(uncompressedPath);
                        }
                    }
                }
            }
            else
            {
                // No existence check here; a missing file makes the FileStream constructor throw.
                using (var fs = new FileStream(path, FileMode.Open))
                {
                    data = NucleusModelProcessor.Read(path.Remove(0, Core.Instance.ContentManager.RootDirectory.Length + 1), fs, options);
                }

                nucleusFileStream = new NucleusFileStream();
                nucleusFileStream.FileName = path;
                nucleusFileStream.FileMode = FileMode.Open;
            }

            if (data == null || nucleusFileStream == null) throw new NotImplementedException("This exception should've never been thrown, something bad happened");

            // The vertex type follows data.Skinned, and the caller's options are passed through,
            // whereas MakeNucleusModel always uses DefaultOptions.
            model = new NucleusModel(data, nucleusFileStream, data.Skinned ? typeof(VertexPositionNormalTextureTangentBinormalSkinned) : typeof(VertexPositionNormalTextureTangentBinormal), options);
        }

        /// <summary>
        /// Skinned data selects the skinned vertex type. Without options given, the model is built
        /// with DefaultOptions.
        /// </summary>
        public void MakeNucleusModel(NucleusModelData data, NucleusFileStream str, out NucleusModel model)
        {
            if (data.Skinned)
            {
                model = new NucleusModel(data, str, typeof(VertexPositionNormalTextureTangentBinormalSkinned),
                                                            NucleusModelLoadOptions.DefaultOptions);
            }
            else
            {
                model = new NucleusModel(data, str, typeof(VertexPositionNormalTextureTangentBinormal), NucleusModelLoadOptions.DefaultOptions);
            }
        }

        /// <summary>
        /// Returning form of the overload above, with the same vertex-type choice and
        /// DefaultOptions.
        /// </summary>
        public NucleusModel MakeNucleusModel(NucleusModelData data, NucleusFileStream str)
        {
            if (data.Skinned)
                return new NucleusModel(data, str, typeof(VertexPositionNormalTextureTangentBinormalSkinned),
                                                            NucleusModelLoadOptions.DefaultOptions);

            else
                return new NucleusModel(data, str, typeof(VertexPositionNormalTextureTangentBinormal), NucleusModelLoadOptions.DefaultOptions);
        }

        public void DeleteUncompressedFile(string path)
        {

        }

        /// <summary>
        /// Reports true only when the file exists and is non-empty; a zero-length file counts as
        /// not extracted.
        /// </summary>
        public bool IsNucleusModelExtracted(string path)
        {
            if (File.Exists(path))
            {
                // The file is opened only to read its Length and is closed again by the using
                // block.
                using (var fs = new FileStream(path, FileMode.Open))
                {
                    if (fs.Length == 0) return false;
                    else return true;
                }
            }
            else return false;
        }

        public void ExtractNucleusModel(string path)
        {
            string uncompressedPath = path;
            // Path.GetExtension returns an empty string when the path has no extension, and in
            // that case the path is used unchanged below.
            string ext = Path.GetExtension(uncompressedPath);

            if (String.IsNullOrEmpty(ext) == false)
            {
                // For a path ending in ".nm", for example "ship.nm", this gives "ship.7z".
                uncompressedPath = path.Remove(path.Length - 3, 3) + ".7z";
            }

            // The archive must exist; otherwise nothing is deleted and a FileNotFoundException
            // naming the archive path is thrown.
            if (File.Exists(uncompressedPath))
            {
                if (File.Exists(path))
                {
                    // Any existing extracted file is removed first, so the result always comes
                    // fresh from the archive.
                    File.Delete(path);
                }

                using (var fs = new FileStream(uncompressedPath, FileMode.Open))
                {
                    // The archive is decompressed straight to disk at the original path; nothing
                    // is read back or parsed here.
                    using (var decompressedStream = new FileStream(path, FileMode.Create))
                    {
                        CompressionManager.Decompress(CompressionType._7zip, fs, decompressedStream);
                    }
                }

            }
            else
            {
                throw new FileNotFoundException(uncompressedPath);
            }
        }
    }
}
