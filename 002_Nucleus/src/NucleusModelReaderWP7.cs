/*
 * Loads model data on Windows Phone 7 from title content, either read directly or unpacked from a
 * 7-Zip archive whose name is derived from the model path. Every load goes through the
 * LoadNucleusModelData overload with an out stream, which returns the parsed data plus a
 * NucleusFileStream describing where the unpacked bytes live; the other overloads wrap it, and the
 * model builders choose a skinned or a plain vertex type from the data. Compressed archives are
 * unpacked either into a MemoryStream or into a file in isolated storage that later loads reuse.
 * ExtractNucleusModel and IsNucleusModelExtracted manage that cached file separately, marking a
 * finished extraction with a four-byte trailer written after the decompressed data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Compression;


namespace Nucleus
{
    public class NucleusModelReaderWP7 : INucleusModelReader
    {
        /// <summary>
        /// When set, any cached unpacked file is ignored and rebuilt from the archive, both during
        /// loads and in ExtractNucleusModel.
        /// </summary>
        public static bool OverrideDecompressed { get; set; }

        public NucleusModel LoadNucleusModel(string path, NucleusModelLoadOptions options)
        {
            NucleusModelData data = null;
            NucleusFileStream str;
            data = LoadNucleusModelData(path, options, out str);

            // A non-null SkinnedBones list selects the skinned vertex layout; otherwise the model
            // is built with position, normal and texture vertices.
            if (data.SkinnedBones != null)
            {
                return new NucleusModel(data, str, typeof(VertexPositionNormalTextureSkinned), options);
            }
            else
            {
                return new NucleusModel(data, str, typeof(Microsoft.Xna.Framework.Graphics.VertexPositionNormalTexture), options);
            }
        }

        public void LoadNucleusModel(string path, NucleusModelLoadOptions options, out NucleusModel model)
        {
            model = LoadNucleusModel(path, options);
        }

        public NucleusModelData LoadNucleusModelData(string path, NucleusModelLoadOptions options)
        {
            NucleusFileStream str;
            var data = LoadNucleusModelData(path, options, out str);
            // No caller gets this stream, so the unpacked file is closed here; left open it stays
            // locked and the next load or install check of that file fails.
            if (str.Stream != null)
                str.Stream.Dispose();
            return data;
        }

        public void LoadNucleusModelData(string path, NucleusModelLoadOptions options, out NucleusModelData data)
        {
            NucleusFileStream str;
            data = LoadNucleusModelData(path, options, out str);
        }

        public void LoadNucleusModelData(string path, NucleusModelLoadOptions options, out NucleusModelData data, out NucleusFileStream str)
        {
            data = LoadNucleusModelData(path, options, out str);
        }

        /// <summary>
        /// The path must start with the content manager's root directory followed by one separator,
        /// because each Read call strips RootDirectory.Length + 1 characters; with root "Content",
        /// "Content/ship.x" is passed to Read as "ship.x".
        /// </summary>
        public NucleusModelData LoadNucleusModelData(string path, NucleusModelLoadOptions options, out NucleusFileStream str)
        {
            NucleusModelData data = null;
            str = null;

            if (options.Compressed)
            {
                #region Windows Boton
                // The archive name is made by dropping the last three characters of the path and
                // appending ".7z"; the uncompressed path is still the one used for isolated
                // storage and for str.FileName.
                string fullpath;
                //en WP7 el archivo comprimido tiene extension .7z

                fullpath = path.Remove((path.Length - 3), 3) + ".7z";


                // The whole model is unpacked into memory, and the returned stream keeps that
                // MemoryStream so the caller can read from it later.
                if (options.IfCompressedLoadToMemory)
                {



                    var unpackedStream = new MemoryStream();


                    using (Stream compressedStream = TitleContainer.OpenStream(fullpath))
                    {
                        CompressionManager.Decompress(CompressionType._7zip, compressedStream, unpackedStream);
                    }
                    // Decompression leaves the position at the end of the data, so it is rewound
                    // before Read starts parsing.
                    unpackedStream.Position = 0;

                    data = NucleusModelProcessor.Read(path.Remove(0, Core.Instance.ContentManager.RootDirectory.Length + 1), unpackedStream, options);
                    str = new NucleusFileStream();
                    str.FileName = path;
                    str.FileMode = FileMode.Open;

                    str.Stream = unpackedStream;
                }
                else
                {

                    // Without the in-memory option, an unpacked copy under the same path in
                    // isolated storage acts as a cache between runs.
                    var isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();


                    bool load = true;
                    if (!OverrideDecompressed)
                        if (isolatedStorage.FileExists(path))
                        {
                            var unpackedStream = isolatedStorage.OpenFile(path, FileMode.Open);

                            // Only a zero-length cached file is discarded here, which leaves load
                            // true so the archive is unpacked again below.
                            if (unpackedStream.Length == 0)
                            {
                                load = true;
                                unpackedStream.Dispose();
                                isolatedStorage.DeleteFile(path);
                            }
                            else
                            {
                                // A non-empty cached file is parsed directly and handed to the
                                // caller still open, skipping decompression.
                                load = false;
                                data = NucleusModelProcessor.Read(path.Remove(0, Core.Instance.ContentManager.RootDirectory.Length + 1), unpackedStream, options);
                                str = new NucleusFileStream();
                                str.FileName = path;
                                str.FileMode = FileMode.Open;

                                str.Stream = unpackedStream;

                            }
                        }

                    if (load)
                    {
                        try
                        {
                            string dirname;
                            dirname = Path.GetDirectoryName(path);
                            // Creating the parent directory first lets CreateFile succeed for
                            // nested content paths.
                            if (!isolatedStorage.DirectoryExists(dirname))
                            {
                                isolatedStorage.CreateDirectory(dirname);
                            }

                            // When overriding, the old copy is deleted before CreateFile writes a
                            // fresh one.
                            if (OverrideDecompressed)
                                if (isolatedStorage.FileExists(path))
                                {
                                    isolatedStorage.DeleteFile(path);
                                }
                            using (Stream compressedStream = TitleContainer.OpenStream(fullpath))
                            {
                                using (Stream unpackedFile = isolatedStorage.CreateFile(path))
                                {
                                    CompressionManager.Decompress(CompressionType._7zip, compressedStream, unpackedFile);

                                    // The same four-byte value is appended after the decompressed
                                    // data, and IsNucleusModelExtracted accepts a cached file only
                                    // when its last four bytes hold it.
                                    var markerBytes = BitConverter.GetBytes(576);
                                    unpackedFile.Write(markerBytes, 0, markerBytes.Length);
                                }
                            }

                            // The file is reopened for reading because the writing stream was
                            // closed by the using block.
                            var unpackedStream = isolatedStorage.OpenFile(path, FileMode.Open);

                            data = NucleusModelProcessor.Read(path.Remove(0, Core.Instance.ContentManager.RootDirectory.Length + 1), unpackedStream, options);
                            str = new NucleusFileStream();
                            str.FileName = path;
                            str.FileMode = FileMode.Open;

                            str.Stream = unpackedStream;

                        }
                        catch (Exception err)
                        {
                            throw err;
                        }

                    }
                }

                #endregion
            }
            else
            {
                // Uncompressed models are read straight from title content and the stream is
                // closed afterwards, so the returned NucleusFileStream carries only the file name
                // and mode, with no Stream.
                using (Stream fileStream = TitleContainer.OpenStream(path))
                {
                    data = NucleusModelProcessor.Read(path.Remove(0, Core.Instance.ContentManager.RootDirectory.Length + 1), fileStream, options);
                }

                str = new NucleusFileStream();
                str.FileName = path;
                str.FileMode = FileMode.Open;
            }
            return data;
        }

        /// <summary>
        /// Always uses NucleusModelLoadOptions.DefaultOptions, whatever options were used when the
        /// data was loaded.
        /// </summary>
        public NucleusModel MakeNucleusModel(NucleusModelData data, NucleusFileStream str)
        {
            if (data.SkinnedBones != null)
            {
                return new NucleusModel(data, str, typeof(VertexPositionNormalTextureSkinned), NucleusModelLoadOptions.DefaultOptions);
            }
            else
            {
                return new NucleusModel(data, str, typeof(Microsoft.Xna.Framework.Graphics.VertexPositionNormalTexture), NucleusModelLoadOptions.DefaultOptions);
            }
        }

        public void MakeNucleusModel(NucleusModelData data, NucleusFileStream str, out NucleusModel model)
        {
            model = MakeNucleusModel(data, str);
        }

        /// <summary>
        /// Missing files are ignored, so this can be called whether or not the model was ever
        /// extracted.
        /// </summary>
        public void DeleteUncompressedFile(string path)
        {
            var storage = IsolatedStorageFile.GetUserStoreForApplication();
            if (storage.FileExists(path))
            {
                storage.DeleteFile(path);
            }
            storage.Dispose();
        }
        /// <summary>
        /// Returns true only for a file at least four bytes long whose last four bytes hold the
        /// extraction marker; a shorter file or one with another trailer is deleted and reported as
        /// not extracted.
        /// </summary>
        public bool IsNucleusModelExtracted(string path)
        {
            IsolatedStorageFile _isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();

            if (_isolatedStorage.FileExists(path))
            {
                var file = _isolatedStorage.OpenFile(path, FileMode.Open);
                // For a 1,000-byte file, reading starts at position 996 and covers the final four
                // bytes.
                long length = file.Length - 4;
                if (length < 0)
                {
                    file.Dispose();
                    _isolatedStorage.DeleteFile(path);
                    return false;
                }
                file.Position = length;



                byte[] tempdata = new byte[4];
                file.Read(tempdata, 0, 4);
                int verify  = BitConverter.ToInt32(tempdata, 0);

                file.Dispose();
                if (verify != 576)
                {
                    _isolatedStorage.DeleteFile(path);
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Unpacks the archive into isolated storage without parsing it, leaving a file that later
        /// compressed loads can reuse.
        /// </summary>
        public void ExtractNucleusModel(string path)
        {

            IsolatedStorageFile _isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();

            string fullpath = path;

            string extension = System.IO.Path.GetExtension(fullpath);
            // A path with no extension is used unchanged as the archive name; otherwise its last
            // three characters are replaced as in the load path.
            if (!string.IsNullOrEmpty(extension))
            {
                fullpath = path.Remove((path.Length - 3), 3) + ".7z";
            }




            string dirname;
            dirname = Path.GetDirectoryName(path);
            if (!_isolatedStorage.DirectoryExists(dirname))
            {
                _isolatedStorage.CreateDirectory(dirname);
            }

            // Without the override, CreateFile is still called on the existing path and its result
            // is written over.
            if (OverrideDecompressed)
                if (_isolatedStorage.FileExists(path))
                {
                    _isolatedStorage.DeleteFile(path);
                }
            using (Stream compressedStream = TitleContainer.OpenStream(fullpath))
            {
                using (Stream unpackedFile = _isolatedStorage.CreateFile(path))
                {
                    CompressionManager.Decompress(CompressionType._7zip, compressedStream, unpackedFile);

                    var markerBytes = BitConverter.GetBytes(576);
                    unpackedFile.Write(markerBytes, 0, markerBytes.Length);
                }
            }
            _isolatedStorage.Dispose();
        }
    }
}
