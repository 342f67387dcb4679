/*
 * Contract for a character's level, experience, HP and SP, six base attributes with separate
 * bonuses, and the combat stats built on them. Settable members are inputs, while get-only members
 * such as MaxHP, NextExp, Atq or Def are values the implementation computes.
 */
using System;
using Nucleus;
namespace Futuron.Attribute
{
	public interface IAttributeSettings
	{
		/// <summary>
		/// Level has no setter, so callers change it through ChangeLevel instead.
		/// </summary>
		float Lvl { get; }

		float MaxLvl { get; set; }

		float Exp { get; set; }

		float HP { get; set; }
		float HPPercent { get; }
		float SP { get; set; }
		float SPPercent { get; }

		float MaxHP { get; }
		float MaxSP { get; }

		/// <summary>
		/// Attr can be set directly, but TotalAttr is read-only and left to the implementation to
		/// compute.
		/// </summary>
		float Attr { get; set; }
		float TotalAttr { get; }

		float NextExp { get; }
		float IncreaseExp { get; }
		float IncreaseAttr { get; }
		float IncreaseHP { get; }
		float IncreaseSP { get; }

		float For { get; set; }
		float Int { get; set; }
		float Agi { get; set; }
		float Des { get; set; }
		float Luk { get; set; }
		float Vit { get; set; }

		/// <summary>
		/// Each bonus is stored apart from its base attribute, so the two can be changed
		/// independently.
		/// </summary>
		float ForBonus { get; set; }
		float IntBonus { get; set; }
		float AgiBonus { get; set; }
		float DesBonus { get; set; }
		float LukBonus { get; set; }
		float VitBonus { get; set; }

		float Atq { get; }
		float Def { get; }
		float AtqM { get; }
		float DefM { get; }
		float Prec { get; }
		float Esq { get; }
		float Crit { get; }
		float Vel { get; }

		/// <summary>
		/// Attack and defense each have a Min and Max pair, giving a range instead of a single
		/// value.
		/// </summary>
		float MinAtq { get; }
		float MaxAtq { get; }

		float MinAtqM { get; }
		float MaxAtqM { get; }

		float MinDef { get; }
		float MaxDef { get; }

		float MinDefM { get; }
		float MaxDefM { get; }

		float IncreaseAtq { get; set; }
		float IncreaseAtqM { get; set; }
		float IncreaseDef { get; set; }
		float IncreaseDefM { get; set; }

		float MaximizeFactor { get; set; }

		/// <summary>
		/// AutoDistribution and ChangeLevel are the only operations here; every other member is a
		/// property.
		/// </summary>
		void AutoDistribution();
		void ChangeLevel(float lvl);
	}
}
