/*
 * Contract for a visual script element that exposes a read-only boolean Condition.
 */
namespace Nucleus
{
    public interface IVisualScriptCondition
    {
        bool Condition { get; }
    }
}
