/*
 * Holds a box as two float3 corners, Min and Max, stored unchecked.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public struct bbox
    {
        public float3 Min;
        public float3 Max;
        public bbox(float3 min,float3 max)
        {
            Min = min;
            Max = max;
        }
    }
}
