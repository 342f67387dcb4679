/*
 * Holds one OCTree so the XNA content pipeline can serialize it.
 */
using Microsoft.Xna.Framework.Content;

namespace Nucleus
{
    public class OctreeContent
    {
        [ContentSerializer]
        public Physics3D.OCTree Octree;

        public OctreeContent()
        {
        }
    }
}
