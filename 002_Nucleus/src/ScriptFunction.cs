/*
 * A named script function with a semantic string, named parameters and a code block; Execute
 * returns whatever the block's Execute returns.
 */
using System.Collections.Generic;

namespace Nucleus
{
    public class ScriptFunction
    {
        public string Name { get; set; }
        public string Semantic { get; set; }

        public Dictionary<string, ScriptVariable> Parameters;
        public ScriptFunctionCodeBlock Block;

        public ScriptFunction(Script script)
        {
            Parameters = new Dictionary<string, ScriptVariable>();
        }

        public object Execute()
        {
            return Block.Execute();
        }
    }
}
