namespace Nucleus
{
    /// <summary>
    /// The texture of one mesh part of an NModel, loaded when that part is needed.
    /// </summary>
    public class NModelOnDemandData
    {
        public int MeshIndex { get; set; }
        public int MeshPartIndex { get; set; }
        public string TexturePlace { get; set; }
    }
}
