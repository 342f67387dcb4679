/*
 * Callback delegate that receives a single int value and returns nothing.
 */
namespace Nucleus
{
    public delegate void SetInt(int i);
}
