using System;

namespace Nucleus
{
    //File Contents in Nucleus

    /// <summary>
    /// This is what is served to the pipeline to make into an asset
    /// File -> ScriptContent -> ScriptAsset -> Script Object
    /// This is the main method used to create assets in the engine
    /// </summary>
    public class ScriptContent
    {
        /// <summary>
        /// Raw script text handed on to the asset stage; nothing here validates it.
        /// </summary>
        public string ScriptSource { get; set; }

        public ScriptContent()
        {
        }
    }
}
