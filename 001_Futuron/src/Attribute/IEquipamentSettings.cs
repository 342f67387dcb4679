/*
 * Contract for four equipment slots, each holding an IItem, and the stat totals they supply, read
 * one stat at a time or through GetSumByAttributeStatus.
 */
using System;

namespace Futuron.Attribute
{
	public interface IEquipamentSettings
	{
		float Atq { get; }
		float AtqM { get; }
		IItem AttackEquip { get; set; }

		float Crit { get; }

		float Def { get; }
		IItem DefenseEquip { get; set; }

		float DefM { get; }
		IItem SpecialEquip { get; set; }

		float Esq { get; }

		float HP { get; }
		IItem QuestEquip { get; set; }

		float Prec { get; }

		float SP { get; }

		float Vel { get; }

        float GetSumByAttributeStatus(AttributeStatusEnum attStatus);
	}
}
