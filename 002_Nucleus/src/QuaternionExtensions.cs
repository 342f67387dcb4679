using System;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Extension methods for Quaternions, for use in XNA.
    /// </summary>
    public static class QuaternionExtensions
    {
        /// <summary>
        /// Converts a vector into a rotation Quaternion.
        /// </summary>
        /// <param name="vDirection">The direction.</param>
        /// <returns>The converted quaternion.</returns>
        public static Quaternion ToQuaternion(this Vector3 vDirection)
        {
            // X is pitch, Y yaw and Z roll, as ToEulerAngle gives them: roll is applied first, then
            // pitch, then yaw.
            return Quaternion.CreateFromRotationMatrix(
            Matrix.CreateRotationZ(vDirection.Z)
            * Matrix.CreateRotationX(vDirection.X)
            * Matrix.CreateRotationY(vDirection.Y));
        }

        /// <summary>
        /// Subsidary method used in To Euler Angles conversion
        /// </summary>
        /// <param name="X">The x component.</param>
        /// <param name="Y">The y component.</param>
        /// <returns></returns>
        public static float ArcTanAngle(float X, float Y)
        {
            if (X == 0)
            {
                if (Y > 0)
                    return (float)Math.PI / 2;
                return -(float)Math.PI / 2;
            }
            // For X > 0 the plain arctangent of Y / X is already in the right half-plane.
            if (X > 0)
                return (float)Math.Atan(Y / X);
            // For X < 0, π is added or subtracted to move the result into the correct quadrant,
            // e.g. X = -1, Y = 1 gives atan(-1) = -π/4, plus π = 3π/4.
            if (X < 0)
            {
                if (Y > 0)
                    return (float)Math.Atan(Y / X) + (float)Math.PI;
                return (float)Math.Atan(Y / X) - (float)Math.PI;
            }
            // Only reached when X is NaN.
            return 0f;
        }

        /// <summary>
        /// Used in To Euler Angles conversion
        /// </summary>
        /// <param name="from">Starting direction</param>
        /// <param name="location">Angle direction</param>
        /// <returns>Angle between the two.</returns>
        public static Vector3 AngleTo(Vector3 from, Vector3 location)
        {
            Vector3 angle = new Vector3();
            // Normalizing lets asin read the pitch directly from the Y component; location must
            // differ from from.
            Vector3 v3 = Vector3.Normalize(location - from);
            angle.X = (float)Math.Asin(v3.Y);
            // Negating Z and X makes Vector3.Forward (0, 0, -1) give yaw ArcTanAngle(1, 0) = 0.
            angle.Y = ArcTanAngle(-v3.Z, -v3.X);
            return angle;
        }

        /// <summary>
        /// Converts a Quaternion to a rotational Vector3.
        /// </summary>
        /// <param name="rotation">The rotation.</param>
        /// <returns>The converted quaternion.</returns>
        public static Vector3 ToEulerAngle(this Quaternion rotation)
        {
            Vector3 angles = new Vector3();
            Vector3 v3Forward = Vector3.Transform(Vector3.Forward, rotation);
            Vector3 v3Up = Vector3.Transform(Vector3.Up, rotation);

            angles = AngleTo(Vector3.Zero, v3Forward);
            // Forward points straight up or down, so yaw is taken from the up vector and roll is
            // fixed at 0.
            if (angles.X == MathHelper.PiOver2)
            {
                angles.Y = ArcTanAngle(v3Up.Z, v3Up.X);
                angles.Z = 0;
            }
            else if (angles.X == -MathHelper.PiOver2)
            {
                angles.Y = ArcTanAngle(-v3Up.Z, -v3Up.X);
                angles.Z = 0;
            }
            else
            {
                // Undo yaw first and then pitch, in this order, so the remaining tilt of the up
                // vector is pure roll.
                v3Up = Vector3.Transform(v3Up, Matrix.CreateRotationY(-angles.Y));
                v3Up = Vector3.Transform(v3Up, Matrix.CreateRotationX(-angles.X));
                angles.Z = ArcTanAngle(v3Up.Y, -v3Up.X);
            }
            return angles;
        }
    }
}
