/*
 * Runs one script function body: Execute clears Variables, runs Lines in order with this block and
 * the parent Script, and returns the first non-null result, else null.
 */
using System.Collections.Generic;

namespace Nucleus
{
	public class ScriptFunctionCodeBlock
	{
		public Dictionary<string, ScriptVariable> Variables;
		public List<IScriptLine> Lines;

		protected Script parent;

		public ScriptFunctionCodeBlock(Script script)
		{
			parent = script;
			Variables = new Dictionary<string, ScriptVariable>();
			Lines = new List<IScriptLine>();
		}

		//Handles execution
		public object Execute()
		{
			Variables.Clear();


			for (int i = 0; i < Lines.Count; i++)
			{
				var line = Lines[i];


				var t = line.Execute(this, parent);

				if (t != null)
				{
					return t;
				}
			}

			return null;
		}
	}
}
