/*
 * Resolves one attack between two battle actors and applies item effects to a character. Combat
 * draws rolls from 0 to 99, turns them into damage and defense by linear interpolation, lets
 * critical and dodge checks override the damage, subtracts the rest from the receiver's HP, and
 * calls ExpTransfer when the receiver's HP is zero or below. The item extension methods read and
 * write an item's AttributeIncrement dictionary. UseItem either puts an equipment item into its
 * slot and replaces the held model, or adds a common item's HP and SP capped at the maxima.
 * RemoveItem empties a slot again.
 */
using System;
using Futuron.Battle;
using Futuron.Attribute.SpecialForce;
using Microsoft.Xna.Framework;
using Nucleus;
using Microsoft.Xna.Framework.Graphics;
using Futuron;

namespace Futuron.Attribute
{
    public static class AttributeHelper
    {
        /// <summary>
        /// One static generator serves every Combat call.
        /// </summary>
        static Random rand = new Random();
        
        /// <summary>
        /// Atq is the physical branch and AtqM the special branch, which needs a non-null special;
        /// for any other combination loss and defense stay 0, so the result is Miss and hpLost is
        /// 0.
        /// </summary>
        public static CombatResultEnum Combat(ref IBattleInActor fromActor, ref IBattleInActor receiveActor, AttributeStatusEnum atqType, IForce special, out float hpLost)
        {
            IAttributeSettings ataq = fromActor.Attributes;
            IAttributeSettings receive = receiveActor.Attributes;
            
            CombatResultEnum ret = CombatResultEnum.Standard;
            float loss = 0;
            float defense = 0;
            hpLost = 0;

            if (atqType == AttributeStatusEnum.Atq)
            {
                // Each roll is 0 to 99: it is the interpolation fraction and also the threshold
                // for the critical and dodge checks. With MinAtq 10, MaxAtq 20 and a roll of 50,
                // loss is 15.
                float randAtq = rand.Next(0, 100);
                float randDef = rand.Next(0, 100);

                loss = MathHelper.Lerp(ataq.MinAtq, ataq.MaxAtq, randAtq * 0.01f);
                defense = MathHelper.Lerp(0, receive.MaxDef, randDef * 0.01f);

                // The attacker's own roll decides both critical and dodge. With Crit 30, rolls 0
                // to 29 are critical. The dodge check runs second, so a dodge overrides a
                // critical.
                if (ataq.Crit > randAtq)
                {
                    loss = ataq.MaxAtq;
                    ret = CombatResultEnum.Critical;
                }

                if (receive.Esq > randAtq)
                {
                    loss = 0;
                    ret = CombatResultEnum.Dodged;
                }

            }

            if (atqType == AttributeStatusEnum.AtqM && special != null)
            {
                float randAtqM = rand.Next(0, 100);
                float randDefM = rand.Next(0, 100);

                // The special adds Power times attacker level: MinAtqM 10, MaxAtqM 30 and a roll
                // of 25 give 15, and Power 4 at level 3 adds 12, for a loss of 27.
                loss = MathHelper.Lerp(ataq.MinAtqM, ataq.MaxAtqM, randAtqM * 0.01f) + (special.Power * ataq.Lvl);
                defense = MathHelper.Lerp(receive.MinDefM, receive.MaxDefM, randDefM * 0.01f);

                // SP is paid before the critical and dodge checks, so a dodged or missed special
                // still costs SP.
                ataq.SP -= special.SPCost;

                if (ataq.Des > randAtqM)
                {
                    // A critical sets loss to MaxAtqM, which leaves out the Power bonus.
                    loss = ataq.MaxAtqM;
                    ret = CombatResultEnum.Critical;
                }

                if (receive.DefM > randAtqM)
                {
                    loss = 0;
                    ret = CombatResultEnum.Dodged;
                }
            }

            // Only the amount above defense is taken from HP: loss 15 against defense 12 costs 3
            // HP. Critical and Dodged keep their label even when no damage lands; only Standard
            // becomes Miss.
            if (loss > defense)
            {
                hpLost = loss - defense;
                receive.HP -= hpLost;
            }
            else if (ret == CombatResultEnum.Standard)
            {
                ret = CombatResultEnum.Miss;
            }

            // This runs whenever the receiver's HP is at or below zero after the call, even if
            // this hit did no damage.
            if (receive.HP <= 0)
                ExpTransfer(ref ataq, ref receive);

            return ret;

        }

        /// <summary>
        /// The attacker gains 20% of the receiver's NextExp: NextExp 100 gives +20 Exp.
        /// </summary>
        public static void ExpTransfer(ref IAttributeSettings ataq, ref IAttributeSettings receive)
        {
            ataq.Exp += receive.NextExp * 0.2f;
        }


        /// <summary>
        /// A status missing from the dictionary counts as 0.
        /// </summary>
        public static float GetAtributeValue(this IItem item, AttributeStatusEnum attStatus)
        {
            if (item.AttributeIncrement.ContainsKey(attStatus))
                return item.AttributeIncrement[attStatus];

            return 0;
        }

        /// <summary>
        /// Adds the status if it is missing, otherwise overwrites it, and returns the value it
        /// stored.
        /// </summary>
        public static float SetAtributeValue(this IItem item, AttributeStatusEnum attStatus, float value)
        {
            if (!item.AttributeIncrement.ContainsKey(attStatus))
                item.AttributeIncrement.Add(attStatus, value);

            item.AttributeIncrement[attStatus] = value;
            return value;
        }

        /// <summary>
        /// Usa o item
        /// </summary>
        public static void UseItem(this Character actor, IItem item)
        {
            if (item != null)
            {
                if (item.ItemType == ItemTypeEnum.Equipament)
                {
                    switch (item.AttrItemType)
                    {
                        case AttrItemTypeEnum.Attack:
                            actor.EquipamentSettings.AttackEquip = item;
                            break;

                        case AttrItemTypeEnum.Defense:
                            actor.EquipamentSettings.DefenseEquip = item;
                            break;

                        case AttrItemTypeEnum.Special:
                            actor.EquipamentSettings.SpecialEquip = item;
                            break;

                        case AttrItemTypeEnum.Quest:
                            actor.EquipamentSettings.QuestEquip = item;
                            break;

                        // The combined Attack|Defense value fills no slot, but the code after the
                        // switch still replaces the held model.
                        case (AttrItemTypeEnum.Attack | AttrItemTypeEnum.Defense):
                            break;
                    }

                    // Holding is cleared first, so only the newest equipment model is attached, at
                    // the item's bone.
                    var equip = new Nucleus.ActorControl();
                    equip.ModelPlace = item.ModelPlace;

                    actor.Holding.Clear();
                    actor.Holding.AddControl(equip, item.BoneName, item.ID);
                }
                else if (item.ItemType == ItemTypeEnum.Comum)
                {
                    

                    // Values are added and then capped at the maximum: HP 90 with MaxHP 100 and an
                    // item giving 25 ends at 100. Nothing here keeps the result from going below
                    // zero.
                    actor.Attributes.HP += item.HP;

                    if (actor.Attributes.HP > actor.Attributes.MaxHP)
                        actor.Attributes.HP = actor.Attributes.MaxHP;
                    
                    actor.Attributes.SP += item.SP;

                    if (actor.Attributes.SP > actor.Attributes.MaxSP)
                        actor.Attributes.SP = actor.Attributes.MaxSP;
                }
            }

        }

        /// <summary>
        /// Only the Attack case also detaches the held model by item ID. Every case puts an Item
        /// with None types into the slot instead of null.
        /// </summary>
        public static void RemoveItem(this Character actor, IItem item)
        {
            switch (item.AttrItemType)
            {
                case AttrItemTypeEnum.Attack:
                    actor.Holding.RemoveByItemId(item.ID);
                    actor.EquipamentSettings.AttackEquip = new Item(ItemTypeEnum.None, AttrItemTypeEnum.None, Lvl: ItemLvlEnum.None);
                    break;

                case AttrItemTypeEnum.Defense:
                    actor.EquipamentSettings.DefenseEquip = new Item(ItemTypeEnum.None, AttrItemTypeEnum.None, Lvl: ItemLvlEnum.None);
                    break;

                case AttrItemTypeEnum.Special:
                    actor.EquipamentSettings.SpecialEquip = new Item(ItemTypeEnum.None, AttrItemTypeEnum.None, Lvl: ItemLvlEnum.None);
                    break;

                case AttrItemTypeEnum.Quest:
                    actor.EquipamentSettings.QuestEquip = new Item(ItemTypeEnum.None, AttrItemTypeEnum.None, Lvl: ItemLvlEnum.None);
                    break;

                case (AttrItemTypeEnum.Attack | AttrItemTypeEnum.Defense):
                    break;
            }
        }

    }



}
