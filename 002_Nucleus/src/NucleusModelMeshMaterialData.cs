namespace Nucleus
{
    /// <summary>
    /// The material of a mesh: whether it has a diffuse texture and where that texture lies,
    /// relative to the content root.
    /// </summary>
    public class NucleusModelMeshMaterialData
    {
        public bool TextureEnabled { get; set; }
        public string TexturePath { get; set; }
    }
}
