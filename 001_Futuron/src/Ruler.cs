/*
 * Builds three box models for a given height: a bar stretched vertically by height at position,
 * and two bars stretched along X by height, the one named Bottom at position plus height and the
 * one named Top at position.
 */
using Microsoft.Xna.Framework;
using Nucleus;

namespace Futuron
{
	public class Ruler : BaseControl
	{
		public ActorControl Height;
		public ActorControl Bottom;
		public ActorControl Top;

		public Ruler(float height, Vector3 position)
		{
			Height = new ActorControl();
			Height.ModelPlace = "Models\\box";
			Height.Scale = new Vector3(1,height,1);
			Height.Position = position;
			AddControl(Height);

			Bottom = new ActorControl();
			Bottom.ModelPlace = "Models\\box";
			Bottom.Scale = new Vector3(height,1,1);
			Bottom.Position = position + new Vector3(0, height, 0);
			AddControl(Bottom);

			Top = new ActorControl();
			Top.ModelPlace = "Models\\box";
			Top.Scale = new Vector3(height,1,1);
			Top.Position = position;
			AddControl(Top);

		}
	}
}
