/*
 * Callback delegate that receives a single bool value and returns nothing.
 */
namespace Nucleus
{
    public delegate void SetBool(bool value);
}
