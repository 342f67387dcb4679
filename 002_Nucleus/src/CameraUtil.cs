using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Nucleus
{
	/// <summary>
	/// This is a util static class with some methods to help the game to handle 3D cameras
	/// </summary>
	public static class CameraUtil
	{
		/// <summary>
		/// 45 degrees in radians, about 0.785.
		/// </summary>
		public static readonly float DefaultFieldOfView = MathHelper.ToRadians(45f);

		/// <summary>
		/// This method creates a simple view matrix
		/// </summary>
		/// <param name="position"></param>
		/// <param name="target"></param>
		/// <param name="up"></param>
		/// <returns></returns>
		public static Matrix GetViewMatrix(Vector3 position, Vector3 target, Vector3 up)
		{
			return Matrix.CreateLookAt(position, target, up);
		}


		/// <summary>
		/// Near and far planes must be positive with near below far, or the framework throws.
		/// </summary>
		public static Matrix GetDefaultProjectionMatrix(float aspectRatio, float nearPlane, float farPlane)
		{
			return Matrix.CreatePerspectiveFieldOfView(DefaultFieldOfView, aspectRatio, nearPlane, farPlane);
		}

		public static Matrix GetProjectionMatrix(float fieldOfView, float aspectRatio, float nearPlane, float farPlane)
		{
			return Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlane, farPlane);
		}

		/// <summary>
		/// Ref and out overload avoids copying the 64-byte matrix.
		/// </summary>
		public static void GetProjectionMatrix(ref float fieldOfView, ref float aspectRatio, ref float nearPlane, ref float farPlane, out Matrix result)
		{
			Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlane, farPlane, out result);
		}
	}
}
