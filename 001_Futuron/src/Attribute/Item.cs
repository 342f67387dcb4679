/*
 * Models one equippable game item: a fresh GUID identifier, a level, a pair of type enums, a model
 * path and the bone it attaches to, plus ten stat properties. The stats keep no fields of their
 * own; each getter and setter hands this item and one AttributeStatusEnum key to AttributeHelper,
 * so that helper decides what they store and return. The icon path is not stored either; it is
 * rebuilt from the two type enums and the level on every read.
 */
#region Using

using System;
using Nucleus;
using Microsoft.Xna.Framework;

#endregion

namespace Futuron.Attribute
{
    public class Item : IItem
    {
        #region Constructor

        /// <summary>
        /// Each call draws a new GUID string for ID, so two items built from equal arguments still
        /// differ. Name always starts as the literal "Item", and AttributeIncrement as a newly
        /// constructed collection.
        /// </summary>
        public Item(ItemTypeEnum itemType, AttrItemTypeEnum equipamentType, 
            ItemLvlEnum lvl, 
            string modelPlace,
            Futuron.BoneName boneName)
        {
            this.ID = Guid.NewGuid().ToString();
            this.ItemLvl = lvl;
            this.AttributeIncrement = new AttributeStatusCollection();
            this.ItemType = itemType;
            this.AttrItemType = equipamentType;
            this.Name = "Item";
            this.ModelPlace = modelPlace;
            this.BoneName = boneName;   
        }

        /// <summary>
        /// Chains to the full constructor with an empty model path and the RightHand bone, so items
        /// built this way name no model until ModelPlace is set.
        /// </summary>
        public Item(ItemTypeEnum itemType, AttrItemTypeEnum equipamentType, ItemLvlEnum Lvl) :
            this(itemType, equipamentType, Lvl, string.Empty, BoneName.RightHand)
        {
        }

        #endregion

        #region Properties

        public AttributeStatusCollection AttributeIncrement
        {
            get;
            set;
        }

        public ItemTypeEnum ItemType
        {
            get;
            set;
        }

        public AttrItemTypeEnum AttrItemType
        {
            get;
            set;
        }

        /// <summary>
        /// Atq and each stat property after it route through AttributeHelper with their own key;
        /// setting one writes no field on this object directly.
        /// </summary>
        public float Atq
        {
            get { return AttributeHelper.GetAtributeValue(this, AttributeStatusEnum.Atq); }
            set { AttributeHelper.SetAtributeValue(this, AttributeStatusEnum.Atq, value); }
        }

        public float Def
        {
            get { return AttributeHelper.GetAtributeValue(this, AttributeStatusEnum.Def); }
            set { AttributeHelper.SetAtributeValue(this, AttributeStatusEnum.Def, value); }
        }

        public float AtqM
        {
            get { return AttributeHelper.GetAtributeValue(this, AttributeStatusEnum.AtqM); }
            set { AttributeHelper.SetAtributeValue(this, AttributeStatusEnum.AtqM, value); }
        }

        public float DefM
        {
            get { return AttributeHelper.GetAtributeValue(this, AttributeStatusEnum.DefM); }
            set { AttributeHelper.SetAtributeValue(this, AttributeStatusEnum.DefM, value); }
        }

        public float Prec
        {
            get { return AttributeHelper.GetAtributeValue(this, AttributeStatusEnum.Prec); }
            set { AttributeHelper.SetAtributeValue(this, AttributeStatusEnum.Prec, value); }
        }

        public float Esq
        {
            get { return AttributeHelper.GetAtributeValue(this, AttributeStatusEnum.Esq); }
            set { AttributeHelper.SetAtributeValue(this, AttributeStatusEnum.Esq, value); }
        }

        public float Crit
        {
            get { return AttributeHelper.GetAtributeValue(this, AttributeStatusEnum.Crit); }
            set { AttributeHelper.SetAtributeValue(this, AttributeStatusEnum.Crit, value); }
        }

        public float Vel
        {
            get { return AttributeHelper.GetAtributeValue(this, AttributeStatusEnum.Vel); }
            set { AttributeHelper.SetAtributeValue(this, AttributeStatusEnum.Vel, value); }
        }

        public float HP
        {
            get { return AttributeHelper.GetAtributeValue(this, AttributeStatusEnum.HP); }
            set { AttributeHelper.SetAtributeValue(this, AttributeStatusEnum.HP, value); }
        }

        public float SP
        {
            get { return AttributeHelper.GetAtributeValue(this, AttributeStatusEnum.SP); }
            set { AttributeHelper.SetAtributeValue(this, AttributeStatusEnum.SP, value); }
        }

        /// <summary>
        /// Publicly settable, so any caller can replace the GUID assigned by the constructor.
        /// </summary>
        public string ID
        {
            get;set;
        }

        public ItemLvlEnum ItemLvl
        {
            get;set;
        }

        public string Name
        {
            get;set;
        }

        public string TextureName
        {
            // Concatenates the enum names and lowercases the whole string. With ItemType,
            // AttrItemType and ItemLvl printing as A, B and C, it yields textures/icons/a_b_c.
            // Renaming an enum member changes the path, so icon asset names must follow it.
            get { return ("textures/icons/" + ItemType.ToString() + "_" + AttrItemType.ToString() + "_" + ItemLvl.ToString()).ToLower(); }
        }

        public string Description
        {
            get; set;
        }

        public string ModelPlace
        {
            get; set;
        }

        public BoneName BoneName
        {
            get; set;
        }

        #endregion
    }
}
