/*
 * Bit flags that classify an item by slot kind and by the stats it affects, so values can be
 * combined with OR.
 */
using System;

namespace Futuron.Attribute
{
	[Flags]
	public enum AttrItemTypeEnum
	{
		None = 0,
		Attack = 1,
		Defense = 2,
		Special = 4,
		Quest = 8,
		HP = 16,
		SP = 32,
		Agi = 64,
		Vit = 128,
		For = 256,
		Int = 512,
		Luk = 1024,
		Des = 2048
	}
}
