using System.IO;

namespace Nucleus
{
    /// <summary>
    /// The file a model was read from, kept by the model for later on-demand reads. Stream stays
    /// null when the file was closed after reading; FileName is then opened again.
    /// </summary>
    public class NucleusFileStream
    {
        public string FileName { get; set; }
        public FileMode FileMode { get; set; }
        public Stream Stream { get; set; }
    }
}
