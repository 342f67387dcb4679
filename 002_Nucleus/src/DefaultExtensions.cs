/*
 * Collects small helpers: a two-byte pair, and SpriteBatch calls that wrap one draw in their own
 * Begin and End. It also has matrix decomposition into position, rotation, scale and a bounding
 * sphere, and float shortcuts for GameTime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
	public struct byte2
	{
		public byte A;
		public byte B;

		public byte2(byte a, byte b)
		{
			this.A = a;
			this.B = b;
		}
	}

	public static class SpriteBatchExtensions
	{

		public static void Draw(this SpriteBatch sb)
		{
		}
		/// <summary>
		/// Calls Begin and End itself, so it must not be used between another Begin and End on the
		/// same batch.
		/// </summary>
		public static void DrawStringImmediate(this SpriteBatch sb, SpriteFont font, string text, Vector2 pos, Color color)
		{
			sb.Begin(SpriteSortMode.Texture, BlendState.AlphaBlend);
			sb.DrawString(font, text, pos, color);
			sb.End();
		}
		public static void DrawImmediate(this SpriteBatch sb, Texture2D texture, Rectangle destinationRectangle, Color color)
		{
			sb.Begin();
			sb.Draw(texture, destinationRectangle, color);
			sb.End();
		}

	}
	public static class MatrixExtensions
	{
		public static Vector3 GetPosition(this Matrix value)
		{
			// Transforming the origin leaves only the matrix translation.
			return Vector3.Transform(Vector3.Zero, value);
		}

		public static Vector3 GetRotation(this Matrix value)
		{
			Quaternion quaternion = Quaternion.Identity;
			// The rotation is read as a quaternion and then turned into Euler angles.
			Quaternion.CreateFromRotationMatrix(ref value, out quaternion);
			return quaternion.ToEulerAngle();
		}
		public static Vector3 GetScale(this Matrix value)
		{
			Vector3 scale = Vector3.Zero;
			Vector3 translation = Vector3.Zero;
			Quaternion rotation = Quaternion.Identity;
			value.Decompose(out scale, out rotation, out translation);

			return scale;
		}

		/// <summary>
		/// Radius 1 with scale (2, 3, 1) and translation (5, 0, 0) gives a sphere centred at (5, 0,
		/// 0) with radius 3.
		/// </summary>
		public static BoundingSphere GetBoundSphere(this Matrix value, float radius)
		{
			Vector3 scale = Vector3.Zero;
			Vector3 translation = Vector3.Zero;
			Quaternion rotation = Quaternion.Identity;
			value.Decompose(out scale, out rotation, out translation);

			// The radius grows with the largest scale axis, so the sphere still holds the scaled shape.
			return new BoundingSphere(translation, radius * MathHelper.Max(scale.X, MathHelper.Max(scale.Y, scale.Z)));
		}
		public static BoundingSphere GetBoundSphere(this Matrix value)
		{
			return value.GetBoundSphere(1);
		}

		public static Quaternion GetOrientation(this Matrix matrix)
		{
			// Converts through Euler angles back to a quaternion rather than reading the rotation
			// directly.
			var euler = matrix.GetRotation();

			return euler.ToQuaternion();
		}
	}

	public static class GameTimeExtensions
	{
		public static float GetElapsedTotalSeconds(this GameTime gameTime)
		{
			return (float)gameTime.ElapsedGameTime.TotalSeconds;
		}
		public static float GetElapsedTotalMilliseconds(this GameTime gameTime)
		{
			return (float)gameTime.ElapsedGameTime.TotalMilliseconds;
		}

		public static float ElapsedSeconds(this GameTime gameTime)
		{
			return (float)gameTime.ElapsedGameTime.TotalSeconds;
		}
		/// <summary>
		/// Unlike the other helpers, this reads total time since the game started, not the last
		/// frame's time.
		/// </summary>
		public static float TotalSeconds(this GameTime gameTime)
		{
			return (float)gameTime.TotalGameTime.TotalSeconds;
		}
	}
}
