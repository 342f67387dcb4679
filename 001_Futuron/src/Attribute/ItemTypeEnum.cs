/*
 * Bit flags marking an item as common, equipment, or neither.
 */
using System;

namespace Futuron.Attribute
{
	[Flags]
	public enum ItemTypeEnum
	{
		None = 0,
		Comum = 1,
		Equipament = 2
	}
}
