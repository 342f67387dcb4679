/*
 * Callback delegate that receives a single ShadowType value and returns nothing.
 */
using Nucleus.Rendering;

namespace Nucleus
{
    public delegate void SetShadowType(ShadowType shadow);
}
