using System.Collections.Generic;

namespace Nucleus
{
    /// <summary>
    /// A parsed script: its global variables, its functions by name and the functions that carry a
    /// semantic, by semantic. ScriptProcessor.Process builds it.
    /// </summary>
    public class Script
    {
        /// <summary>
        /// The variables of the global block, by name; lines write their new values back here.
        /// </summary>
        public Dictionary<string, ScriptVariable> GlobalVariables;

        /// <summary>
        /// Every function, by name.
        /// </summary>
        public Dictionary<string, ScriptFunction> Functions;

        /// <summary>
        /// The functions declared with a semantic ("function main() : update"), by semantic.
        /// </summary>
        public Dictionary<string, ScriptFunction> Semantics;

        public Script()
        {
            GlobalVariables = new Dictionary<string, ScriptVariable>();
            Functions = new Dictionary<string, ScriptFunction>();
            Semantics = new Dictionary<string, ScriptFunction>();
        }

        /// <summary>
        /// The value of a variable declared with a semantic ("int bonus : level"): the current
        /// value of the global variable the semantic names, so foreign code feeds it by setting
        /// that global. Throws when no global has that name.
        /// </summary>
        public object GetSemanticValue(ScriptVariable variable)
        {
            return GlobalVariables[variable.Semantic].Value;
        }
    }
}
