namespace Nucleus.ScriptLines
{
    /// <summary>
    /// A line "name()" that runs another function of the script.
    /// </summary>
    public class ScriptFunctionCall : IScriptLine
    {
        /// <summary>
        /// Name of the function to run.
        /// </summary>
        protected string FunctionName;

        public ScriptFunctionCall(string functionName)
        {
            FunctionName = functionName;
        }

        /// <summary>
        /// Runs the named function and returns what it returns.
        /// </summary>
        public object Execute(ScriptFunctionCodeBlock block, Script script)
        {
            return script.Functions[FunctionName].Execute();
        }

        /// <summary>
        /// Errors-free only when the function is already known: a function must be written before
        /// the functions that call it.
        /// </summary>
        public bool CheckForErrors(Script script)
        {
            return script.Functions.ContainsKey(FunctionName);
        }
    }
}
