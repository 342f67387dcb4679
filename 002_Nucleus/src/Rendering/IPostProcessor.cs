using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Interface for a PostProcessor for the Rendering Manager.
    /// </summary>
    public interface IPostProcessor
    {
        bool Enabled { get; set; }
        bool NeedNormal { get; }
        void Draw(IIrisRenderManager render, ICamera3D Camera);
        /// <summary>
        /// Declares Dispose without deriving IDisposable, so a using block cannot wrap a post
        /// processor.
        /// </summary>
        void Dispose();

        void ApplyOptions(RenderingOptions options);
    }
}
