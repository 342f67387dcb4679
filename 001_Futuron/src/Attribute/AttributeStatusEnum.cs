/*
 * Names the combat stats plus HP and SP; IEquipamentSettings.GetSumByAttributeStatus takes one of
 * these values.
 */
using System;

using Nucleus;

namespace Futuron.Attribute
{
	public enum AttributeStatusEnum
	{
		Atq = 0,
		Def = 1,
		AtqM = 2,
		DefM = 4,
		Prec = 8,
		Esq = 16,
		Crit = 32,
		Vel = 64,
		HP = 128,
		SP = 256
	}
}
