/*
 * Carries flags and a scale for loading a model, passed by value as a struct. DefaultOptions sets
 * IndividualScale to 1 with every flag false. The five-flag constructor also uses scale 1 and
 * leaves TransformMeshes off, while the seven-argument one sets every field.
 */
namespace Nucleus
{
    public struct NucleusModelLoadOptions
    {
        public bool OnDemand;
        public bool OCTreeOnDemand;
        public bool Compressed;
        public bool IfCompressedLoadToMemory;
        public bool UseNtexTextures;
        public bool TransformMeshes;
        /// <summary>
        /// IndividualScale is 0 in a struct made with the parameterless new
        /// NucleusModelLoadOptions(), unlike DefaultOptions, which sets it to 1.
        /// </summary>
        public float IndividualScale;

        private static NucleusModelLoadOptions defaultOptions = new NucleusModelLoadOptions() { IndividualScale = 1 };
        /// <summary>
        /// Because the type is a struct, each read returns a copy, so changing the result leaves
        /// the stored defaults unchanged.
        /// </summary>
        public static NucleusModelLoadOptions DefaultOptions
        {
            get { return NucleusModelLoadOptions.defaultOptions; }
        }

        public NucleusModelLoadOptions(bool onDemand, bool octreeOnDemand, bool compressed, bool ifCompressedLoadMemory, bool useNtexTexture)
        {
            this.OnDemand = onDemand;
            this.OCTreeOnDemand = octreeOnDemand;
            this.Compressed = compressed;
            this.IfCompressedLoadToMemory = ifCompressedLoadMemory;
            this.UseNtexTextures = useNtexTexture;
            this.IndividualScale = 1.0f;
            this.TransformMeshes = false;
        }

        public NucleusModelLoadOptions(bool onDemand, bool octreeOnDemand, bool compressed, bool ifCompressedLoadMemory, bool useNtexTexture, float scale, bool transformMeshes)
        {
            this.OnDemand = onDemand;
            this.OCTreeOnDemand = octreeOnDemand;
            this.Compressed = compressed;
            this.IfCompressedLoadToMemory = ifCompressedLoadMemory;
            this.UseNtexTextures = useNtexTexture;
            this.IndividualScale = scale;
            this.TransformMeshes = transformMeshes;
        }
    }
}
