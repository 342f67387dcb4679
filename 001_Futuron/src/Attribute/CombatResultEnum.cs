/*
 * Outcomes of a combat exchange: a standard hit, a critical, a miss or a dodge.
 */
using System;

namespace Futuron.Attribute
{
	public enum CombatResultEnum
	{
		Standard,
		Critical,
		Miss,
		Dodged = 4
	}
}
