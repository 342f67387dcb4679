using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Nucleus
{
    /// <summary>
    /// A Variable used by the scripting system
    /// </summary>
    public struct ScriptVariable
    {
        /// <summary>
        /// This allows foreign code to give additional instructions for how this variable should be loaded, and used
        /// </summary>
        public string Semantic { get; set; }

        /// <summary>
        /// Indicating if this variable should be serialized at the end of the script executing
        /// </summary>
        public bool IsGlobal { get; set; }

        /// <summary>
        /// The name of the variable
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// What type of data this variable is
        /// </summary>
        public ScriptVariableType Type { get; set; }

        /// <summary>
        /// The object
        /// </summary>
        public object Value { get; set; }
    }
}
