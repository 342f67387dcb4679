/*
 * Contract for an item's identity, tier, display text, model path and bone attachment, its type
 * flags, and the flat stat values it grants.
 */
using System;

namespace Futuron.Attribute
{
	public interface IItem
	{
		string ID { get; set; }
		ItemLvlEnum ItemLvl { get; set; }

		string Name { get; set; }

		string Description { get; set; }

		/// <summary>
		/// TextureName has no setter, so implementations supply it themselves.
		/// </summary>
		string TextureName { get; }

		string ModelPlace { get; set; }

		BoneName BoneName { get; set; }

		/// <summary>
		/// AttributeIncrement holds a collection of stat increments alongside the individual stat
		/// properties below.
		/// </summary>
		AttributeStatusCollection AttributeIncrement { get; set; }

		ItemTypeEnum ItemType { get; set; }
		AttrItemTypeEnum AttrItemType { get; set; }
		float HP { get; set; }

		float SP { get; set; }

		float Atq { get; set; }

		float Def { get; set; }

		float AtqM { get; set; }

		float DefM { get; set; }

		float Prec { get; set; }

		float Esq { get; set; }

		float Crit { get; set; }

		float Vel { get; set; }
	}
}
