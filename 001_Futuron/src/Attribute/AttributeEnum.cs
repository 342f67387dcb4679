/*
 * Names the six base character attributes, each with a distinct value from 0 to 16.
 */
using System;

using Nucleus;

namespace Futuron.Attribute
{
	public enum AttributeEnum
	{
		For = 0,
		Int = 1,
		Vit = 2,
		Agi = 4,
		Luk = 8,
		Des = 16
	}
}
