using System.Collections.Generic;
using System.Linq;

namespace Nucleus
{
    /// <summary>
    /// This is a collection of controls that hashes to a string and it inherits from dictionary. 
    /// It has an extra list of controls.
    /// </summary>
    public class ControlCollection : Dictionary<string, IControl>
    {
        /// <summary>
        /// This is a list of controls, it doesnt implement IList but all the main operations are present.
        /// </summary>
        public List<IControl> controls;

        /// <summary>
        /// Instantiates a new empty Collection
        /// </summary>
        public ControlCollection()
        {
            this.controls = new List<IControl>();
        }

        #region Methods

        /// <summary>
        /// Adds a control to the collections.
        /// </summary>
        /// <param name="key">Unique key to the key,value dictionary</param>
        /// <param name="control">control to add</param>
        public new void Add(string key, IControl control)
        {
            // Added to the dictionary first, so a duplicate key throws before the list changes and
            // the two stay in step.
            base.Add(key, control);

            controls.Add(control);
        }

        /// <summary>
        /// Removes a control from the collection
        /// </summary>
        /// <param name="key">Unique key to the key,value dictionary</param>
        public new bool Remove(string key)
        {
            if (string.IsNullOrEmpty(key))
                return false;

            if (base.ContainsKey(key))
            {
                IControl control = base[key];
                // List.Remove drops the first equal control, so a control stored under two keys
                // keeps only one entry in the list.
                controls.Remove(control);
                return base.Remove(key);
            }
            return false;
        }

        /// <summary>
        /// Empties the dictionary and the list together.
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            controls.Clear();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Data reference to all the controls in the dictionary
        /// </summary>
        public IControl this[int index]
        {
            // Index order is insertion order from the list, not dictionary order.
            get { return this.controls[index]; }
        }
        #endregion


    }
}
