/*
 * Contract for objects exposing a string Name that can be both read and written.
 */
namespace Nucleus
{
    public interface INamed
    {
        string Name { get; set; }
    }
}
