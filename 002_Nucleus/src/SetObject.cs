/*
 * Callback delegate that receives a single untyped object and returns nothing.
 */
namespace Nucleus
{
    public delegate void SetObject(object obj);
}
