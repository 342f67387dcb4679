/*
 * Base contract shared by rendering sub-managers: accept RenderingOptions and reset their state.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    public interface IIrisManager
    {
        void ApplyOptions(RenderingOptions options);
        void Reset();
    }
}
