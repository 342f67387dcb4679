/*
 * Stores PathfindingGrid objects by string key and also lets callers reach them by their position
 * in the dictionary's current enumeration order.
 */
namespace Nucleus.AI.AStar
{
    using System.Collections.Generic;
    using System.Linq;

    public class PathfindingCollection : Dictionary<string, PathfindingGrid>
    {
        /// <summary>
        /// The index counts position in the current Values or Keys enumeration, and each access
        /// copies that whole collection into a new array before picking the entry.
        /// </summary>
        public PathfindingGrid this[int index]
        {
            get { return this.Values.ToArray()[index]; }
            set { base[this.Keys.ToArray()[index]] = value; }
        }
    }
}
