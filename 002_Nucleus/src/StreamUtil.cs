/*
 * Opens a stream for a content path through XNA's TitleContainer.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public static class StreamUtil
    {
        public static Stream OpenFileOnContent(String path)
        {
            return TitleContainer.OpenStream(path);
        }
    }
}
