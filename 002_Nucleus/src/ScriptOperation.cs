/*
 * Lists script operators: assignment, the four arithmetic operators and their compound-assignment
 * forms.
 */
namespace Nucleus
{
    public enum ScriptOperation
    {
        None,
        Equal,
        Plus,
        Minus,
        Multiply,
        Divide,
        PlusEquals,
        MinusEquals,
        MultiplyEquals,
        DivideEquals
    }
}
