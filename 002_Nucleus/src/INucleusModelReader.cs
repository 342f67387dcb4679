/*
 * Declares what a model reader offers: loading model data, or a built model, from a path; building
 * a model from loaded data and its file stream; and extracting, checking or deleting an
 * uncompressed copy of a file.
 */
namespace Nucleus
{
    public interface INucleusModelReader
    {
        void DeleteUncompressedFile(string path);
        NucleusModelData LoadNucleusModelData(string path, NucleusModelLoadOptions options);
        void LoadNucleusModelData(string path, NucleusModelLoadOptions options, out NucleusModelData data);
        /// <summary>
        /// This overload also returns the file stream, so the data and stream can go straight into
        /// MakeNucleusModel.
        /// </summary>
        void LoadNucleusModelData(string path, NucleusModelLoadOptions options, out NucleusModelData data, out NucleusFileStream str);
        NucleusModel LoadNucleusModel(string path, NucleusModelLoadOptions options);
        void LoadNucleusModel(string path, NucleusModelLoadOptions options, out NucleusModel model);
        void MakeNucleusModel(NucleusModelData data, NucleusFileStream str, out NucleusModel model);
        NucleusModel MakeNucleusModel(NucleusModelData data, NucleusFileStream str);
        void ExtractNucleusModel(string path);
        bool IsNucleusModelExtracted(string path);
    }
}
