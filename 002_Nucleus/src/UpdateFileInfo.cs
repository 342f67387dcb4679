/*
 * Serializable record of one file's path, length, edit time and a version number; ToString returns
 * the path.
 */
using System;
using System.IO;

namespace Nucleus
{
    public class UpdateFileInfo
    {
        [NSerialize]
        public DateTime Edited{ get; set; }
        [NSerialize]
        public float LastVersionEdited{ get; set; }
        [NSerialize]
        public string Path{ get; set; }
        [NSerialize]
        public long Length{ get; set; }
        /// <summary>
        /// gets the path
        /// </summary>
        /// <returns>the path</returns>
        public override string ToString()
        {
            return Path;
        }
    }
}
