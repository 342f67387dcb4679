using System.Collections.Generic;

namespace Nucleus.Editor
{
    /// <summary>
    /// Fields marked NSerialize are saved; Project and LoadedData are kept at run time only.
    /// </summary>
    public class SceneContentFile
    {
        /// <summary>
        /// doesn't need to be serialized
        /// </summary>
        public SceneContent Project;

		/// <summary>
        /// the loaded data (and don't serialize)
        /// </summary>
        public object LoadedData;

        /// <summary>
        /// the relative path
        /// </summary>
        [NSerialize]
        public string RelativePath;
		/// <summary>
		/// name of file
		/// </summary>
        [NSerialize]
        public string Name;
        /// <summary>
        /// name of importer
        /// </summary>
        [NSerialize]
        public string Importer;

		[NSerialize]
        public string Processor;
        /// <summary>
        /// file extension
        /// </summary>
        [NSerialize]
        public string FileExtension;

		[NSerialize]
        public string ProcessedPath;
		[NSerialize]
		public Dictionary<string, string> ImporterParameters;
		[NSerialize]
		public Dictionary<string, string> ProcessorParameters;

		/// <summary>
		/// Shows the file name in lists; this is null if Name was never set.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
