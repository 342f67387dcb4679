/*
 * A plain value holding three floats, X, Y and Z, printed as comma-separated text.
 */
namespace Nucleus
{
    public struct float3
    {
        public float X, Y, Z;

        public float3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}", X, Y, Z);
        }
    }
}
