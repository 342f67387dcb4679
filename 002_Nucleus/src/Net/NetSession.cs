/*
 * Value type wrapping a single untyped Session reference; copying the struct copies only that
 * reference.
 */
namespace Nucleus.Net
{
    public struct NetSession
    {
        public object Session;
    }
}
