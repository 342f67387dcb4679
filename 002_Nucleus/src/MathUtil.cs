/*
 * Static, independent math helpers for the game. They cover plane geometry (hypotenuse, angle in
 * degrees), rounding an int away from zero to a multiple, and reading one arithmetic operator from
 * text into a MathOperation that Operate then applies. They also hold easing and interpolation
 * curves over a parameter that usually runs 0..1, several of which shape the parameter before
 * handing it to FloatUtil.Lerp, and power-of-two tests.
 */
using Microsoft.Xna.Framework;
using System.Globalization;

namespace Nucleus
{
	public static class MathUtil
	{
		public static float Hypotenuse(float cathete1, float cathete2)
		{
			float pow1 = cathete1 * cathete1;
			float pow2 = cathete2 * cathete2;

			double result = System.Math.Sqrt(pow1 + pow2);

			return (float)result;
		}

		/// <summary>
		/// Y is taken as start minus end, so with Y growing downward an upward direction is
		/// positive: start (0,0), end (1,-1) gives Atan2(1, 1) = 45 degrees; results lie in (-180,
		/// 180].
		/// </summary>
		public static double Angle(Vector2 start, Vector2 end)
		{
			return System.Math.Atan2(start.Y - end.Y, end.X - start.X) * (180 / System.Math.PI);
		}

		/// <summary>
		/// Rounds away from zero: (7, 5) gives (7+4)/5*5 = 10 and (-7, 5) gives (7+4)/5*-5 = -10; 0
		/// returns 0, and a multiple of 0 throws DivideByZeroException unless value is 0 too.
		/// </summary>
		public static int NextMultiple(int value, int multiple)
		{
			var absolute = System.Math.Abs(value);
			if (value == multiple || value % multiple == 0)
			{
				//We got a multiple
				return value;
			}
			if (value < 0)
			{
				return ((absolute + multiple - 1) / multiple) * -multiple;
			}
			else return ((absolute + multiple - 1) / multiple) * multiple;
		}

		/// <summary>
		/// Symbols are tested in a fixed order and the first match wins, so "3-+2" is Addition and
		/// a minus sign on a negative number counts as Subtraction; 'x' or 'X' also means
		/// multiplication.
		/// </summary>
		public static MathOperation GetOperation(string ope)
		{
			if (ope.Contains("+"))
			{
				return MathOperation.Addition;
			}
			if (ope.Contains("-"))
			{
				return MathOperation.Subtraction;
			}
			if (ope.Contains("*"))
			{
				return MathOperation.Multiplication;
			}
			if (ope.ToLower(CultureInfo.CurrentCulture).Contains("x"))
			{
				return MathOperation.Multiplication;
			}
			if (ope.Contains("/"))
			{
				return MathOperation.Division;
			}
			return MathOperation.None;
		}

		/// <summary>
		/// Same order as above, but every occurrence of the matched symbol is also removed from
		/// ope, e.g. "+5" becomes "5" with Addition and "3X" becomes "3" with Multiplication.
		/// </summary>
		public static MathOperation GetOperation(ref string ope)
		{
			if (ope.Contains("+"))
			{
				ope = ope.Replace("+", "");
				return MathOperation.Addition;
			}
			if (ope.Contains("-"))
			{
				ope = ope.Replace("-", "");
				return MathOperation.Subtraction;
			}
			if (ope.Contains("*"))
			{
				ope = ope.Replace("*", "");
				return MathOperation.Multiplication;
			}
			if (ope.ToLower().Contains("x"))
			{
				ope = ope.Replace("x", "", System.StringComparison.OrdinalIgnoreCase);
				return MathOperation.Multiplication;
			}
			if (ope.Contains("/"))
			{
				ope = ope.Replace("/", "");
				return MathOperation.Division;
			}
			return MathOperation.None;
		}

		/// <summary>
		/// None returns numberOne unchanged; Division is integer division truncating toward zero
		/// and throws on a zero numberTwo.
		/// </summary>
		public static int Operate(MathOperation operation, int numberOne, int numberTwo)
		{
			int result = numberOne;
			switch (operation)
			{
				case MathOperation.Addition:
					{
						result += numberTwo;
						break;
					}
				case MathOperation.Subtraction:
					{
						result -= numberTwo;
						break;
					}
				case MathOperation.Multiplication:
					{
						result *= numberTwo;
						break;
					}
				case MathOperation.Division:
					{
						result /= numberTwo;
						break;
					}
			}
			return result;
		}

		/// <summary>
		/// Same as value * numerator / denominator: (9, 2, 3) gives 9/3*2 = 6.
		/// </summary>
		public static float Fraction(float value, float numerator, float denominator)
		{
			return ((value / denominator) * numerator);
		}

		/// <summary>
		/// (200, 15) gives 200 * 0.15 = 30.
		/// </summary>
		public static float Percentage(float value, float Percentage)
		{
			var perc = Percentage / 100;
			return value * perc;
		}

		/// <summary>
		/// Shapes value with 3v² - 2v³ so motion starts and ends slowly; value is not clamped.
		/// </summary>
		public static float Hermite(float start, float end, float value)
		{
			return FloatUtil.Lerp(start, end, value * value * (3.0f - 2.0f * value));
		}

		/// <summary>
		/// A quarter sine wave makes this start fast and end slowly; Coserp below uses 1 - cos for
		/// the reverse.
		/// </summary>
		public static float Sinerp(float start, float end, float value)
		{
			return FloatUtil.Lerp(start, end, (float)System.Math.Sin(value * MathHelper.Pi * 0.5f));
		}

		public static float Coserp(float start, float end, float value)
		{
			return FloatUtil.Lerp(start, end, 1.0f - (float)System.Math.Cos(value * MathHelper.Pi * 0.5f));
		}

		/// <summary>
		/// A springy ease that passes end and settles back: at 0.5 the factor is
		/// (sin(0.805)*0.5^2.2 + 0.5) * 1.6 ≈ 1.05, while 0 and 1 land exactly on start and end.
		/// </summary>
		public static float Berp(float start, float end, float value)
		{
			value = (float)(System.Math.Sin(value * System.Math.PI * (0.2f + 2.5f * value * value * value)) * System.Math.Pow(1f - value, 2.2f) + value) * (1f + (1.2f * (1f - value)));
			return start + (end - start) * value;
		}

		/// <summary>
		/// x is clamped to [min, max] and normalized to t, then 3t² - 2t³ is returned; v1 and v2
		/// hold the same value. For example, x = 5 in 0..10 gives t = 0.5 and a result of 0.5.
		/// </summary>
		public static float SmoothStep(float x, float min, float max)
		{
			x = FloatUtil.Clamp(x, min, max);
			float v1 = (x - min) / (max - min);
			float v2 = (x - min) / (max - min);
			return -2.0f * v1 * v1 * v1 + 3.0f * v2 * v2;
		}

		/// <summary>
		/// value is not clamped, so values outside 0..1 extrapolate past start or end.
		/// </summary>
		public static float Lerp(float start, float end, float value)
		{
			return (1f - value) * start + value * end;
		}

		/// <summary>
		/// An absolute sine whose height shrinks linearly with 1 - x, reaching 0 at x = 1.
		/// </summary>
		public static float Bounce(float x)
		{
			return (float)System.Math.Abs(System.Math.Sin(6.28f * (x + 1.0f) * (x + 1.0f)) * (1.0f - x));
		}

		public static bool Approx(float val, float about, float range)
		{
			// The test is strict: a difference exactly equal to range is false.
			return System.Math.Abs(val - about) < range;
		}

		/// <summary>
		/// WrapAngle brings the difference into [-π, π] radians, so the turn takes the short way:
		/// from 3 to -3 the difference -6 wraps to 0.283, and step 0.5 gives about 3.14.
		/// </summary>
		public static float Clerp(float from, float to, float step)
		{
			float num = MathHelper.WrapAngle(to - from);

			num *= step;
			return (from + num);
		}
		#region Power of tow
		/// <summary>
		/// x &amp; (x - 1) clears the lowest set bit, leaving 0 only when a single bit was set: 8
		/// is 1000 &amp; 0111 = 0. Zero is excluded.
		/// </summary>
		public static bool IsPowerOfTwo(ulong x)
		{
			return (x != 0) && ((x & (x - 1)) == 0);
		}

		public static bool IsPowerOfTwo(uint x)
		{
			return (x != 0) && ((x & (x - 1)) == 0);
		}

		/// <summary>
		/// Counts up one at a time to the nearest power of two at or above val: 5 gives 8, 8 stays
		/// 8, 0 gives 1.
		/// </summary>
		public static ulong ConvertoToPowerOfTwo(ulong val)
		{
			while (!IsPowerOfTwo(val))
			{
				val++;
			}
			return val;
		} 
		#endregion
	}
}
