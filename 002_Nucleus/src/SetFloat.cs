/*
 * Callback delegate that receives a single float value and returns nothing.
 */
namespace Nucleus
{
    public delegate void SetFloat(float f);
}
