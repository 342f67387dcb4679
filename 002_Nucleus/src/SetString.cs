/*
 * Callback delegate that receives a single string and returns nothing.
 */
namespace Nucleus
{
    public delegate void SetString(string str);
}
