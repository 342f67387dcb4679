using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// Struct that defines a Int3 point.
    /// </summary>
    public struct int3
    {
        public int X;
        public int Y;
        public int Z;
        public int3(int x, int y, int z)
            : this()
        {
            X = x;
            Y = y;
            Z = z;
        }
        /// <summary>
        /// Casting truncates toward zero, so -1.7 becomes -1 rather than -2.
        /// </summary>
        public int3(Vector3 v)
        {
            X = (int)v.X;
            Y = (int)v.Y;
            Z = (int)v.Z;
        }
        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}", X, Y, Z);
        }
    }
    /// <summary>
    /// Class that extends the vector3 structure.
    /// </summary>
    public static class VectorExtensions
    {
        /// <summary>
        /// Converts a vector4 to a vector3, dropping the W component.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Vector3 ToVector3(this Vector4 value)
        {
            return new Vector3(value.X, value.Y, value.Z);
        }
        /// <summary>
        /// Check if a vector is between two angles in degrees.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="v2"></param>
        /// <param name="angle1"></param>
        /// <param name="angle2"></param>
        /// <returns></returns>
        public static bool BetweenAngles(this Vector3 value, Vector3 v2, float angle1, float angle2)
        {
            // The direction is made absolute before the angle is taken, so the angle lies in the
            // first quadrant only, 0 to 90 degrees; X and Z are summed into one horizontal term.
            var v = Vector3Util.Abs(v2 - value);
            // Coincident vectors give a zero direction, and normalizing it yields NaN, so the
            // check returns false.
            v.Normalize();
            var angle = MathHelper.ToDegrees((float)Math.Atan2(v.Y, v.X + v.Z));
            return (angle >= angle1 && angle <= angle2);
        }
        /// <summary>
        /// Returns the screen position of a vector3 world position.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Vector2 ToVector2(this Vector3 value, Rectangle retangle)
        {
            // Depends on the global camera and graphics device, so it must run after they exist.
            var camera = Core.Instance.CameraManager.Camera3D;
            var world = Matrix.Identity * Matrix.CreateTranslation(value);
            // The point is moved into its own local space, where it sits at the origin, and the
            // translation world matrix moves it back during projection.
            var fa = Vector4.Transform(new Vector4(value, 1), Matrix.Invert(world));

            Viewport v;
            // Rectangle.Empty means the current device viewport is used.
            if (retangle != Rectangle.Empty)
                v = new Viewport(retangle);
            else
                v = Core.Instance.GraphicsDevice.Viewport;

            var vect2 = v.Project(new Vector3(fa.X, fa.Y, fa.Z), camera.Projection, camera.View, world);
            return new Vector2(vect2.X, vect2.Y);
        }
        /// <summary>
        /// Returns the screen position of a vector3 world position.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Vector2 ToVector2(this Vector3 value)
        {
            return ToVector2(value, Rectangle.Empty);
        }
        /// <summary>
        /// Converts a vector3 to a vector4
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Vector4 ToVector4(this Vector3 value)
        {
            // W is 0, so the result acts as a direction and ignores translation when transformed.
            return new Vector4(value.X, value.Y, value.Z, 0);
        }
        /// <summary>
        /// Unprojecting at depths 0 and 1 gives the near and far plane points under the cursor; the
        /// ray starts on the near plane.
        /// </summary>
        public static Ray GetRay(this Vector2 mousePosition, Matrix world)
        {
            var _graph = Core.Instance.GraphicsDevice;
            var camera = Core.Instance.CameraManager.Camera3D;
            int mouseX = (int)mousePosition.X;
            int mouseY = (int)mousePosition.Y;

            Vector3 nearScreenPoint = new Vector3(mouseX, mouseY, 0);
            Vector3 farScreenPoint = new Vector3(mouseX, mouseY, 1);

            Vector3 nearPoint, farPoint, direction;

            nearPoint = _graph.Viewport.Unproject(nearScreenPoint, camera.Projection, camera.View, world);
            farPoint = _graph.Viewport.Unproject(farScreenPoint, camera.Projection, camera.View, world);

            direction = farPoint - nearPoint;
            direction.Normalize();
            return new Ray(nearPoint, direction);
        }
    }
}
