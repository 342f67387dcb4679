/*
 * Lists the kinds of line a script function can hold, including variables, calls, loops, branches
 * and switches.
 */
namespace Nucleus
{
    public enum ScriptFunctionLine
    {
        None,
        Variable,
        FunctionCall,
        ForLoop,
        If,
        While,
        Switch
    }
}
