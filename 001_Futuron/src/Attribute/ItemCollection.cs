/*
 * Filters the item list in several ways. GetByType selects by type, and GetItems requires an exact
 * match on level, type and attribute type. Both GetRandomItems overloads return up to count items
 * that match any one of the given criteria, starting from a random offset.
 */
using Nucleus;
using System;
using System.Collections.Generic;
using System.Collections.Generic;
using System.Linq;
namespace Futuron.Attribute
{
    public class ItemCollection : List<IItem>
    {
        #region Ctor
        public ItemCollection() : base() { }
        #endregion

        #region Methods
        public IEnumerable<IItem> GetByType(ItemTypeEnum itemType)
        {
            return this.Where(t => t.ItemType == itemType);
        }

        /// <summary>
        /// With 10 items and count 3, skipCount is 7, so the scan starts after RandomUtil.Next(7)
        /// items; with 3 or fewer items nothing is skipped. An item qualifies if its level, type or
        /// attribute type matches.
        /// </summary>
        public IEnumerable<IItem> GetRandomItems(ItemTypeEnum itemType, AttrItemTypeEnum equipamentType, ItemLvlEnum lvl, int count)
        {
            int skipCount = 0;
            if (this.Count > count)
            {
                skipCount = this.Count - count;
            }

            IEnumerable<IItem> selectItens = this.Skip(RandomUtil.Next(skipCount)).Where(i => i.ItemLvl == lvl || i.ItemType == itemType || i.AttrItemType == equipamentType);
            
            // Where is lazy, so Count() walks the filtered sequence once here and the caller walks
            // it again.
            if(selectItens.Count() > count)
            {
                selectItens = selectItens.Take(count);
            }

            return selectItens;
        }

        public IEnumerable<IItem> GetItems(ItemTypeEnum itemType, AttrItemTypeEnum equipamentType, ItemLvlEnum lvl, int count)
        {
            var selectedItens = new List<IItem>();
            // Each pass adds every item matching all three values, so the result holds that same
            // set repeated count times.
            for (int i = 0; i < count; i++)
            {
                selectedItens.AddRange(this.Where(e => e.ItemLvl == lvl && e.ItemType == itemType && e.AttrItemType == equipamentType));
            }

            return selectedItens;
        }

        public IEnumerable<IItem> GetRandomItems(IEnumerable<ItemTypeEnum> itemTypes, IEnumerable<AttrItemTypeEnum> equipamentTypes, IEnumerable<ItemLvlEnum> lvls, int count)
        {
            int skipCount = 0;
            if (this.Count > count)
            {
                skipCount = this.Count - count;
            }

            // Uses the same offset rule as the single-value overload, testing each criterion with
            // Contains against its set.
            IEnumerable<IItem> selectItens = this.Skip(RandomUtil.Next(skipCount)).Where(i => lvls.Contains(i.ItemLvl) || itemTypes.Contains(i.ItemType) || equipamentTypes.Contains(i.AttrItemType));

            if (selectItens.Count() > count)
            {
                selectItens = selectItens.Take(count);
            }

            return selectItens;
        }
        #endregion
    }
}
