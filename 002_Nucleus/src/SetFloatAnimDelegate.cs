/*
 * Callback delegate that receives a float factor and an Anim_Delegate instance.
 */
namespace Nucleus
{
    public delegate void SetFloatAnimDelegate(float factor, Anim_Delegate del);
}
