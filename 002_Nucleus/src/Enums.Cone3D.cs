/*
 * Plain data struct with two 3D points and a base radius.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public struct Cone3D
    {
        public Vector3 Position;
        public Vector3 Target;
        public float BaseRadius;
    }
}
