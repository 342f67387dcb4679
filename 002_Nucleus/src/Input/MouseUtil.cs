/*
 * Casts a ray from the mouse cursor by unprojecting it at the near and far depth, then moves the
 * ray origin to where that line crosses the world plane Y = 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Input
{
	public static class MouseUtil
	{
		public static void GetRayFromMouse(GraphicsDevice device, ref Matrix view, ref Matrix projection, ref Matrix world, out Vector3 zeroWorldPoint, out Ray ray)
		{
			var zero = Vector3.Zero;
			var mouseState = Mouse.GetState();
			var viewport = device.Viewport;
			Vector3 pos1 = viewport.Unproject(new Vector3(mouseState.X, mouseState.Y, device.Viewport.MinDepth), projection, view, world);
			Vector3 mouseScreen2 = viewport.Unproject(new Vector3(mouseState.X, mouseState.Y, device.Viewport.MaxDepth), projection, view, world);
			Vector3 direction = mouseScreen2 - pos1;
			// t solves pos1.Y + direction.Y * t = 0.
			var t = (zero.Y - pos1.Y) / direction.Y;
			zeroWorldPoint = pos1 + direction * t;
			ray = new Ray(zeroWorldPoint, direction);
		}
	}
}
