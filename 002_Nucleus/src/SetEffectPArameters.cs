/*
 * Callback delegate that receives an Effect, a 3D camera and the calling object.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    public delegate void SetEffectParameters(Effect fx, ICamera3D camera, object caller);
}
