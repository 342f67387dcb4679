using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Nucleus
{
    /// <summary>
    /// Interface for basic material effect. This adds a few extra details.
    /// </summary>
    public interface IMaterialEffect
    {
        /// <summary>
        /// Each texture has its own enabled flag, so a texture can be assigned while it is switched
        /// off.
        /// </summary>
        Texture2D DiffuseTexture { get; set; }
        bool DiffuseTextureEnabled { get; set; }
        Vector3 DiffuseColor { get; set; }
        Texture2D LightMapTexture { get; set; }
        bool LightMapEnabled { get; set; }
        bool NormalMapTextureEnabled { get; set; }
        Texture2D NormalMapTexture { get; set; }
        /// <summary>
        /// Specular intensity scales the highlight's strength, and specular power sets how tight it
        /// is.
        /// </summary>
        float SpecularIntensity { get; set; }
        float SpecularPower { get; set; }
     }

  
}
