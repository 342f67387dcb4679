/*
 * Holds one shared catalogue of items, filled once by the private constructor with five HP
 * syringes, five SP syringes and five sticks, one per level from Lvl1 to Lvl5. The two
 * GetRandomItems overloads run the same query over that catalogue. Each skips a randomly drawn
 * number of leading entries, keeps items whose level, type or attribute type matches, and caps the
 * result at count. Callers reach the catalogue through Singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Futuron.Attribute;

namespace Futuron
{
    public class ItemBankManager
    {
        /// <summary>
        /// Matching is an OR: an item passes if any one of the three values matches, so a level
        /// filter alone can pull in HP, SP and stick entries. Example: with 15 items and count 3,
        /// ignore is 12 and the skip comes from RandomUtil.Next(12); with count 15 or more, ignore
        /// stays 0. Filtering runs after the skip, so fewer than count items can come back.
        /// </summary>
        public IEnumerable<IItem> GetRandomItems(ItemTypeEnum itemType, AttrItemTypeEnum equipamentType, ItemLvlEnum lvl, int count)
        {
            int ignore = 0;

            if (Items.Count > count)
                ignore = Items.Count - count;



            // The skip amount is drawn once here, but the query is deferred: Count() and each
            // enumeration by the caller re-run it against the current Items.
            var c = Items.Skip(Nucleus.RandomUtil.Next(ignore))
                .Where(i => (i.ItemLvl == lvl || i.ItemType == itemType || i.AttrItemType == equipamentType));

            if (c.Count() > count)
                c = c.Take(count);

            return c;
        }

        /// <summary>
        /// Same skip, filter and cap steps as the single-value overload, with each filter a set of
        /// accepted values; an empty sequence matches nothing, which leaves the choice to the other
        /// two filters.
        /// </summary>
        public IEnumerable<IItem> GetRandomItems(IEnumerable< ItemTypeEnum> itemTypes, IEnumerable<AttrItemTypeEnum> equipamentTypes, IEnumerable<ItemLvlEnum> lvls, int count)
        {
            int ignore = 0;

            if (Items.Count > count)
                ignore = Items.Count - count;



            var c = Items.Skip(Nucleus.RandomUtil.Next(ignore))
                .Where(i => (lvls.Contains(i.ItemLvl) || itemTypes.Contains(i.ItemType) || equipamentTypes.Contains(i.AttrItemType)));

            if (c.Count() > count)
                c = c.Take(count);

            return c;
        }


        /// <summary>
        /// Public and mutable: anything added or replaced here is seen by later GetRandomItems
        /// queries.
        /// </summary>
        public Futuron.Attribute.ItemCollection Items = new Futuron.Attribute.ItemCollection();


        private ItemBankManager()
        {
            Items = new Futuron.Attribute.ItemCollection();
            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Comum, AttrItemTypeEnum.HP, ItemLvlEnum.Lvl1) { Name = "HP Syringe (30)", HP = 30.0f, Description = "Restaure HP"});
            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Comum, AttrItemTypeEnum.HP, ItemLvlEnum.Lvl2) { Name = "HP Syringe (120)", HP = 120.0f, Description = "Restaure HP"});
            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Comum, AttrItemTypeEnum.HP, ItemLvlEnum.Lvl3) { Name = "HP Syringe (300)", HP = 330.0f, Description = "Restaure HP"});
            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Comum, AttrItemTypeEnum.HP, ItemLvlEnum.Lvl4) { Name = "HP Syringe (800)", HP = 830.0f, Description = "Restaure HP"});
            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Comum, AttrItemTypeEnum.HP, ItemLvlEnum.Lvl5) { Name = "HP Syringe (1800)", HP = 1890.0f, Description = "Restaure HP"});

            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Comum, AttrItemTypeEnum.SP, ItemLvlEnum.Lvl1) { Name = "SP Syringe (30)", SP = 30.0f, Description = "Restaure SP"});
            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Comum, AttrItemTypeEnum.SP, ItemLvlEnum.Lvl2) { Name = "SP Syringe (120)", SP = 120.0f, Description = "Restaure SP"});
            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Comum, AttrItemTypeEnum.SP, ItemLvlEnum.Lvl3) { Name = "SP Syringe (300)", SP = 300.0f, Description = "Restaure SP"});
            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Comum, AttrItemTypeEnum.SP, ItemLvlEnum.Lvl4) { Name = "SP Syringe (800)", SP = 800.0f, Description = "Restaure SP"});
            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Comum, AttrItemTypeEnum.SP, ItemLvlEnum.Lvl5) { Name = "SP Syringe (1800)", SP = 1800.0f, Description = "Restaure SP"});


            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Equipament, AttrItemTypeEnum.Attack, ItemLvlEnum.Lvl1, "models\\otto\\bastao", BoneName.RightHand) { Name = "Stick (2)", Atq = 2.0f, Description = "Simple Stick"});
            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Equipament, AttrItemTypeEnum.Attack, ItemLvlEnum.Lvl2, "models\\otto\\bastao", BoneName.RightHand) { Name = "Stick (6)", Atq = 6.0f, Description = "Common Stick"});
            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Equipament, AttrItemTypeEnum.Attack, ItemLvlEnum.Lvl3, "models\\otto\\bastao", BoneName.RightHand) { Name = "Stick (10)", Atq = 10.0f, Description = "Good Stick"});
            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Equipament, AttrItemTypeEnum.Attack, ItemLvlEnum.Lvl4, "models\\otto\\bastao", BoneName.RightHand) { Name = "Stick (15)", Atq = 15.0f, Description = "Metal Stick"});
            Items.Add(new Futuron.Attribute.Item(ItemTypeEnum.Equipament, AttrItemTypeEnum.Attack, ItemLvlEnum.Lvl5, "models\\otto\\bastao", BoneName.RightHand) { Name = "Stick (20)", Atq = 20.0f, Description = "Advanced Stick"});



        }



        /// <summary>
        /// Built during type initialization; the private constructor keeps other code from creating
        /// a second catalogue.
        /// </summary>
        public static readonly ItemBankManager Singleton = new ItemBankManager();
    }


}
