using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Nucleus.Editor
{
    /// <summary>
    /// Delegate declaration. Called whenever a string is added to the collection.
    /// </summary>
    /// <param name="s"></param>
    public delegate void SetString(string s);

    /// <summary>
    /// Represents a string collections in API documentation.
    /// Has additional features over List for the editor.
    /// </summary>
    public class StringCollection : List<string>
    {

        public StringCollection()
            : base()
        {
        }

        public StringCollection(Int32 count)
            : base(count)
        {
        }

        private SetString onAdd;
        /// <summary>
        /// Handlers run before the string is stored, so during the callback the list does not yet
        /// hold it.
        /// </summary>
        public event SetString OnAdd
        {

            add
            {
                if (onAdd == null)
                {
                    onAdd = value;
                }
                else
                {
                    onAdd += value;
                }
            }
            remove
            {
                if (onAdd != null)
                {
                    onAdd -= value;
                }

            }
        }

        /// <summary>
        /// This hides List.Add rather than overriding it, so a call through a List&lt;string&gt;
        /// reference skips the event. AddRange and Insert skip it too.
        /// </summary>
        public new void Add(string s)
        {
            if (onAdd != null)
            {
                onAdd(s);
            }
            base.Add(s);

        }
    }
}
