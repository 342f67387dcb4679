/*
 * Contract for one script line that checks itself for errors against a Script and then executes
 * inside a code block, returning an object.
 */
namespace Nucleus
{
    public interface IScriptLine
    {
        bool CheckForErrors(Script script);
        object Execute(ScriptFunctionCodeBlock block, Script script);
    }
}
