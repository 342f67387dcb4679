/*
 * Wraps a string-keyed dictionary of LocalizedPropertyItem values. Callers can add entries and
 * look them up, but cannot replace or remove a single entry. Clear empties the whole collection.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Nucleus
{
    /// <summary>
    /// A simple dictionary based class designed for localization keys.
    /// </summary>
    public class LocalizedProperties : NSerialize
    {
        private Dictionary<string, LocalizedPropertyItem> dictionary = new Dictionary<string, LocalizedPropertyItem>();

        public LocalizedProperties()
        {
            
        }

        public bool ContainsKey(string key)
        {
            return dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Keys must be unique: adding an existing key throws ArgumentException, so test with
        /// ContainsKey first. A null key throws ArgumentNullException.
        /// </summary>
        public void Add(string key, LocalizedPropertyItem value)
        {
            dictionary.Add(key, value);
        }

        /// <summary>
        /// Read-only indexer: a key that is not present throws KeyNotFoundException.
        /// </summary>
        public LocalizedPropertyItem this[string key]
        {
            get
            {
                return dictionary[key];
            }
        }

        /// <summary>
        /// Keys and Values are live views of the inner dictionary. They reflect later Add and Clear
        /// calls, and changing the collection while enumerating them throws.
        /// </summary>
        public Dictionary<string, LocalizedPropertyItem>.KeyCollection Keys
        {
            get
            {
                return dictionary.Keys;
            }
        }

        public Dictionary<string, LocalizedPropertyItem>.ValueCollection Values
        {
            get
            {
                return dictionary.Values;
            }
        }

        public int Count
        {
            get
            {
                return dictionary.Count;
            }
        }

        public void Clear()
        {
            dictionary.Clear();
        }
    }
}
