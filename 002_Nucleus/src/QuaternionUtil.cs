using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Builds rotation quaternions from Euler angle vectors: X is pitch, Y is yaw and Z is roll,
    /// the layout QuaternionExtensions.ToEulerAngle gives back.
    /// </summary>
    public static class QuaternionUtil
    {
        /// <summary>
        /// From angles in radians.
        /// </summary>
        public static Quaternion CreateQuaternion(Vector3 rotation)
        {
            return Quaternion.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z);
        }

        /// <summary>
        /// From angles in degrees.
        /// </summary>
        public static Quaternion DegreesVectorToQuaternion(Vector3 degrees)
        {
            return CreateQuaternion(new Vector3(MathHelper.ToRadians(degrees.X), MathHelper.ToRadians(degrees.Y), MathHelper.ToRadians(degrees.Z)));
        }
    }
}
