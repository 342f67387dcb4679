using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework;

using Nucleus.Rendering;


using System.IO;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Manager for light baking through lightmapping using ray casting.
    /// </summary>
    public interface ILightMappingManager : IIrisManager
    {
        void ComputeLightMaps(int size);
        /// <summary>
        /// Single-actor form that returns the texture; the caller supplies the Stream it uses.
        /// </summary>
        Texture2D ComputeLightMap(int size, IActor actor, Stream stream);

        bool LightMapping { get; }
    }
}
