/*
 * Bit flags for item tiers one to five, with each tier on its own bit.
 */
using System;

namespace Futuron
{
	[Flags]
	public enum ItemLvlEnum
	{
		None = 0,
		Lvl1 = 1,
		Lvl2 = 2,
		Lvl3 = 4,
		Lvl4 = 8,
		Lvl5 = 16,
	}
}
