/*
 * Lists what script data can be expected next: none, variable type, variable name, equal symbol or
 * semantic.
 */
namespace Nucleus
{
    public enum ScriptExpectedData
    {
        None,
        VariableType,
        VariableName,
        EqualSymbol,
        Semantic
    }
}
