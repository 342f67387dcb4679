/*
 * Copies a directory tree into another location, creating target directories as needed and
 * recursing into each subdirectory under the same name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Nucleus
{
    public static class DirectoryInfoExtensions
    {
        public static void CopyTo(this DirectoryInfo dir, DirectoryInfo newDir)
        {
            copyToRecursive(dir, newDir);
        }

        private static void copyToRecursive(DirectoryInfo dir, DirectoryInfo newDir)
        {
            //if not existing, create it
            if (!newDir.Exists)
            {
                newDir.Create();
            }

            //copy all current directory files to the newDir
            foreach (FileInfo file in dir.GetFiles())
            {
                string n = Path.Combine(newDir.FullName, file.Name);

                // A file that already exists at the destination is skipped, not overwritten, so
                // running the copy again only adds missing files.
                if (File.Exists(n))
                {
                    continue;
                }

                file.CopyTo(n);
            }

            //copy child directories too
            foreach (DirectoryInfo di in dir.GetDirectories())
            {
                copyToRecursive(di, new DirectoryInfo(Path.Combine(newDir.FullName, di.Name)));
            }
        }
    }
}
