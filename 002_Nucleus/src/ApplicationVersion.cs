/*
 * Pairs a version number with a date and prints them as FloatUtil.Format(Version, 2), a space,
 * then the short date string.
 */
using System;

namespace Nucleus
{

	public struct ApplicationVersion
	{
		public DateTime Date
		{
			get;
			set;
		}

		public float Version
		{
			get;
			set;
		}

		public override string ToString()
		{
			return FloatUtil.Format(Version, 2) + " " + Date.ToShortDateString();
		}

	}

}
