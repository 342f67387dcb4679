/*
 * Holds a player's attribute values as floats: Attr, For, Int, Agi, Des, Luk and Vit, then HP and
 * SP, a Bonus for six of them, and Lvl. There is no logic; every property is marked NSerialize so
 * that the serializer picks each one up.
 */
using Microsoft.Xna.Framework.Content;
using Nucleus.UI.Controls;
using Nucleus;
using System.Xml.Serialization;
using Futuron.Quest.History;
using Futuron.Battle;
using Futuron.Quest;
using Microsoft.Xna.Framework;

namespace Futuron
{
    public class SavePlayerAttributesData
    {
        [NSerialize]
        public float Attr { get; set; }
        [NSerialize]
        public float For { get; set; }
        [NSerialize]
        public float Int { get; set; }
        [NSerialize]
        public float Agi { get; set; }
        [NSerialize]
        public float Des { get; set; }
        [NSerialize]
        public float Luk { get; set; }
        [NSerialize]
        public float Vit { get; set; }

        [NSerialize]
        public float HP { get; set; }
        [NSerialize]
        public float SP { get; set; }

        /// <summary>
        /// Bonuses are kept apart from the base values; Attr has no matching bonus.
        /// </summary>
        [NSerialize]
        public float ForBonus { get; set; }
        [NSerialize]
        public float IntBonus { get; set; }
        [NSerialize]
        public float AgiBonus { get; set; }
        [NSerialize]
        public float DesBonus { get; set; }
        [NSerialize]
        public float LukBonus { get; set; }
        [NSerialize]
        public float VitBonus { get; set; }

        /// <summary>
        /// Kept as a float like the other values.
        /// </summary>
        [NSerialize]
        public float Lvl { get; set; }
    }
}
