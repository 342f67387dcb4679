/*
 * Lists the visual script connection kinds: Condition, Object, Actor and Output.
 */
namespace Nucleus
{
    public enum VisualScriptConnection
    {
        Condition,
        Object,
        Actor,
        Output
    }
}
