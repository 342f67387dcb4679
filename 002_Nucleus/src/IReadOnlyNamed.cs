/*
 * Contract for objects whose string Name can be read but not set through this interface.
 */
namespace Nucleus
{
    public interface IReadOnlyNamed
    {
        string Name { get; }
    }
}
