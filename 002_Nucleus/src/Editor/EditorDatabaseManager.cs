/*
 * Holds the editor's EditorDatabase objects in one list, created empty by the constructor and
 * replaceable through the property.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Nucleus.Editor
{
    public class EditorDatabaseManager
    {
        public List<EditorDatabase> Databases { get; set; }

        public EditorDatabaseManager()
        {
            Databases = new List<EditorDatabase>();
        }
    }

}
