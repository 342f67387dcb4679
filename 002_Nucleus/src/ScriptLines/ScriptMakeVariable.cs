/*
 * A script line that, when executed, adds its variable to the running block's variable table under
 * the variable's name, and always reports no errors.
 */
namespace Nucleus.ScriptLines
{
    public class ScriptMakeVariable : IScriptLine
    {
        protected ScriptVariable ToMake;

        public ScriptMakeVariable(ScriptVariable toMake)
        {
            ToMake = toMake;
        }
        #region IScriptLine Members

        public object Execute(ScriptFunctionCodeBlock block, Script script)
        {
            block.Variables.Add(ToMake.Name, ToMake);
            return null;
        }

        public bool CheckForErrors(Script script)
        {
            return true;
        }

        #endregion
    }
}
