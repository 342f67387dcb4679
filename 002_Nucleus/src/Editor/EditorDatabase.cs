/*
 * Holds a list of editor variables, created empty and replaceable through the public setter.
 */
using System.Collections.Generic;

namespace Nucleus.Editor
{
    public class EditorDatabase
    {
        public List<IEditorVariable> Variables { get; set; }

        public EditorDatabase()
        {
            this.Variables = new List<IEditorVariable>();
        }
    }
}
