/*
 * Models a timed 3D effect whose position and size are interpolated from CurrentTime over
 * Duration; Text3D adds text and colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
	public class Effect3D : IEffect3D
	{
		public float CurrentTime 
		{
			get;
			set;
		}

		public bool Death
		{
			get;
			set;
		}

		public Vector3 IniPos
		{
			get;
			set;
		}
		public Vector3 EndPos
		{
			get;
			set;
		}

		public float MaxSize
		{
			get;
			set;
		}
		public float MinSize
		{
			get;
			set;
		}

		public float Duration
		{
			get;
			set;
		}

		public float Amount
		{
			// The 100 and 0.01 cancel, so this is CurrentTime divided by Duration: 1 of 4 seconds
			// gives 0.25. The lerps below are not clamped beyond 1.
			get{return (this.CurrentTime/this.Duration)*100*0.01f;}
		}


		public Vector3 CurrentPosition
		{
			get
			{
				return Vector3.Lerp(this.IniPos, this.EndPos, this.Amount);
			}
		}
		public float CurrentSize
		{
			get
			{
				return MathHelper.Lerp(this.MinSize, this.MaxSize, this.Amount);
			}
		}
	}

	public class Text3D : Effect3D
	{
		public string Text
		{
			get;
			set;
		}

		public Color Color
		{
			get;
			set;
		}
	}


}
