/*
 * Totals an equipment loadout's stats from four slots: attack, defense, special and quest. Each
 * stat property asks GetSumByAttributeStatus for its own status, so totals are worked out again on
 * every read and follow any slot replaced through the public setters.
 */
namespace Futuron.Attribute
{
    public class EquipamentSettings : IEquipamentSettings
    {
        public IItem AttackEquip { get; set; }
        public IItem DefenseEquip { get; set; }
        public IItem SpecialEquip { get; set; }
        public IItem QuestEquip { get; set; }
                
        public float Atq { get { return GetSumByAttributeStatus(AttributeStatusEnum.Atq); } }
        public float Def { get { return GetSumByAttributeStatus(AttributeStatusEnum.Def); } }

        public float AtqM { get { return GetSumByAttributeStatus(AttributeStatusEnum.AtqM); } }
        public float DefM { get { return GetSumByAttributeStatus(AttributeStatusEnum.DefM); } }
        
        public float Prec { get { return GetSumByAttributeStatus(AttributeStatusEnum.Prec); } }
        public float Esq { get { return GetSumByAttributeStatus(AttributeStatusEnum.Esq); } }
        public float Crit { get { return GetSumByAttributeStatus(AttributeStatusEnum.Crit); } }
        public float Vel { get { return GetSumByAttributeStatus(AttributeStatusEnum.Vel); } }
        
        public float HP { get { return GetSumByAttributeStatus(AttributeStatusEnum.HP); } }
        public float SP { get { return GetSumByAttributeStatus(AttributeStatusEnum.SP); } }

        /// <summary>
        /// Every slot starts filled with a level-1 equipment item of the matching slot type, so a
        /// fresh loadout has no empty slot.
        /// </summary>
        public EquipamentSettings()
        {
            AttackEquip = new Item(ItemTypeEnum.Equipament, AttrItemTypeEnum.Attack, ItemLvlEnum.Lvl1);
            DefenseEquip = new Item(ItemTypeEnum.Equipament, AttrItemTypeEnum.Defense, ItemLvlEnum.Lvl1);
            SpecialEquip = new Item(ItemTypeEnum.Equipament, AttrItemTypeEnum.Special, ItemLvlEnum.Lvl1);
            QuestEquip = new Item(ItemTypeEnum.Equipament, AttrItemTypeEnum.Quest, ItemLvlEnum.Lvl1);
        }

        /// <summary>
        /// Adds the helper's value for the requested status from each of the four slots; for
        /// example Atq of 5 on the attack item and 2 on the special item, with 0 elsewhere, gives
        /// 7.
        /// </summary>
        public float GetSumByAttributeStatus(AttributeStatusEnum attStatus)
        {
            return AttributeHelper.GetAtributeValue(AttackEquip, attStatus) +
                AttributeHelper.GetAtributeValue(DefenseEquip, attStatus) +
                AttributeHelper.GetAtributeValue(SpecialEquip, attStatus) +
                AttributeHelper.GetAtributeValue(QuestEquip, attStatus);
        }
    }
}
