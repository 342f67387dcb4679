/*
 * Holds one sprite keyframe: a frame number plus nullable values that a keyframe can leave unset,
 * and text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Nucleus
{
	public struct KeyframeSprite : IBaseKeyframe
	{

		public int Frame { get; set; }

		public int? Shadow;
		public Color? Color;
		public Vector2? Position;
		public Rectangle? BoundsRectangle;
		public Color? BoundsRectangleColor;
		public Rectangle? SourceRectangle;
		public float? RotationAngle;
		public string Text;
	}
}
