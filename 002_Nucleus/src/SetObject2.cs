/*
 * Callback delegate that receives a result object plus a caller-supplied state object.
 */
namespace Nucleus
{
    public delegate void SetObject2(object result, object yourState);
}
