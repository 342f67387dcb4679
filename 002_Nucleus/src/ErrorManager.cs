using System.Collections.Generic;

namespace Nucleus
{
    /// <summary>
    /// A collection of error messages by individual class types.
    /// </summary>
    public class ErrorManager : IEngineManager
    {

        /// <summary>
        /// Contains a collection of errors.  Each type of individual control can have multiple errors.
        /// </summary>
        public Dictionary<INDisposable, List<string>> Errors { get; set; } = new Dictionary<INDisposable, List<string>>();

        /// <summary>
        /// Registers an error.
        /// </summary>
        /// <param name="parent">The parent control.</param>
        /// <param name="error">The error.</param>
        public void RegisterError(INDisposable parent, string error)
        {
            //Is this already in there?
            if (Errors.ContainsKey(parent))
            {
                // Messages accumulate per parent, and duplicates are kept.
                Errors[parent].Add(error);
                return;
            }
            //Add it in.
            List<string> retList = new List<string>();
            retList.Add(error);
            // The first error for a parent creates its list.
            Errors.Add(parent, retList);
        }

        /// <summary>
        /// Cleans out control's errors.
        /// </summary>
        /// <param name="parent"></param>
        public void CleanErrors(INDisposable parent)
        {
            if (Errors.ContainsKey(parent))
            {
                //Empty array completly.
                List<string> e = Errors[parent];
                e.Clear();
                e.Capacity = 0;
                Errors.Remove(parent);
            }
        }

        /// <summary>
        /// Disposes of the manager.
        /// </summary>
        public void Dispose()
        {
            Errors.Clear();
            // Errors is null after this, so any later call throws NullReferenceException.
            Errors = null;
        }

        /// <summary>
        /// Resets manager, mainly clears out Errors collection.
        /// </summary>
        public void Reset()
        {
            // Reset keeps the dictionary instance and drops only its entries.
            Errors.Clear();
        }
    }
}
