/*
 * Lists the script variable types: INT, FLOAT, BOOL and EVENT.
 */
namespace Nucleus
{
    public enum ScriptVariableType
    {
        INT,
        FLOAT,
        BOOL,
        EVENT
    }
}
