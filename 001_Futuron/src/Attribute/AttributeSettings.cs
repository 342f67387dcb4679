/*
 * Keeps a character's level, experience, HP, SP and six base attributes, and computes the combat
 * stats on every read rather than storing them. Each derived stat goes through CalcAttr, which
 * averages the listed base attributes, adds a bonus and scales by MaximizeFactor, then adds the
 * matching value from the equipment settings' AttackEquip. Setting Exp above NextExp calls
 * ChangeLevel, which refills HP and SP, grants IncreaseAttr points and zeroes Exp.
 * AutoDistribution later spends those points across the base attributes.
 */
using System;
using Futuron.Quest;
using Nucleus;

namespace Futuron.Attribute
{
    [NSerialize()]
    public class AttributeSettings : IAttributeSettings
    {
        /// <summary>
        /// Points granted per level (set to 3) and the experience factor used by NextExp (set to
        /// 357); only getters expose them, so they stay fixed after construction.
        /// </summary>
        float increaseExp = 0;
        float increaseAttr = 0;
        IEquipamentSettings equipamentSettings = null;

        public AttributeSettings(IEquipamentSettings equipamentSettings)
        {
            // MaximizeFactor must be set before HP and SP below: its backing field starts at 0 and
            // CalcAttr multiplies by it, so MaxHP and MaxSP would otherwise read as 0.
            this.MaximizeFactor = 1f;
            this.equipamentSettings = equipamentSettings;
            this.Lvl = 1;
            this.MaxLvl = 100f;

            increaseAttr = 3;
            increaseExp = 357;

            this.IncreaseHP = 115;
            this.IncreaseSP = 99;

            this.IncreaseAtq = 10;
            this.IncreaseDef = 5;
            this.IncreaseAtqM = 15;
            this.IncreaseDefM = 10;

            this.For = 1;
            this.Int = 1;
            this.Luk = 1;
            this.Des = 1;
            this.Vit = 1;
            this.Agi = 1;
            
            // Starts with one level's worth of unspent points (3).
            this.Attr = IncreaseAttr;
            
            // Needs Lvl, IncreaseHP, the base attributes and MaximizeFactor already set; at level
            // 1 with For 1, MaxHP is (1 + 1 × 115) × 1 = 116.
            this.HP = MaxHP;
            this.SP = MaxSP;
            // Assigned last, through the setter, which compares against NextExp; at level 1
            // NextExp is 714, so 0 does not trigger a level-up.
            this.Exp = 0;
        }

        /// <summary>
        /// Called by the Exp setter with the next level: refills HP and SP to the new maximums,
        /// adds IncreaseAttr points on top of any still unspent, and zeroes Exp, so experience
        /// beyond the threshold is not carried over.
        /// </summary>
        public void ChangeLevel(float lvl)
        {
            this.Lvl = lvl;

            this.HP = MaxHP;
            this.SP = MaxSP;
            this.Attr += IncreaseAttr;
            this.Exp = 0;
        }

        #region ATTRIBUTES
        float _for;
        public float For
        {
            get
            {
                return _for;
            }
            set
            {
                _for = value;
            }
        }

        float _int;
        public float Int
        {
            get
            {
                return _int;
            }
            set
            {
                _int = value;
            }
        }

        float _agi;
        public float Agi
        {
            get
            {
                return _agi;
            }
            set
            {
                _agi = value;
            }
        }

        float _des;
        public float Des
        {
            get
            {
                return _des;
            }
            set
            {
                _des = value;
            }
        }

        float _luk;
        public float Luk
        {
            get
            {
                return _luk;
            }
            set
            {
                _luk = value;
            }
        }

        float _vit;
        public float Vit
        {
            get
            {
                return _vit;
            }
            set
            {
                _vit = value;
            }
        }

        /// <summary>
        /// Flat bonuses: each derived stat adds the bonus named first in its CalcAttr call after
        /// averaging, while MaxHP and MaxSP fold ForBonus and IntBonus into their single component.
        /// </summary>
        public float ForBonus { get; set; }
        public float IntBonus { get; set; }
        public float AgiBonus { get; set; }
        public float DesBonus { get; set; }
        public float LukBonus { get; set; }
        public float VitBonus { get; set; }

        public float Atq
        {
            get
            {
                return CalcAttr(ForBonus, For) + equipamentSettings.AttackEquip.Atq;
            }
        }

        public float Def
        {
            get
            {
                // Example with For 4, Vit 2, ForBonus 1 and MaximizeFactor 1: (4 + 2) / 2 + 1 = 4,
                // plus the equipment's Def.
                return CalcAttr(ForBonus, For, Vit) + equipamentSettings.AttackEquip.Def;
            }
        }

        public float AtqM
        {
            get
            {
                return CalcAttr(IntBonus, Int, Des) + equipamentSettings.AttackEquip.AtqM;
            }
        }

        public float DefM
        {
            get
            {
                return CalcAttr(IntBonus, Int, Agi, Des) + equipamentSettings.AttackEquip.DefM;
            }
        }

        public float Prec
        {
            get
            {
                return CalcAttr(DesBonus, Des) + equipamentSettings.AttackEquip.Prec;
            }
        }

        public float Esq
        {
            get
            {
                return CalcAttr(AgiBonus, Agi, Des, Luk) + equipamentSettings.AttackEquip.Esq;
            }
        }

        public float Crit
        {
            get
            {
                return CalcAttr(LukBonus, Luk, Des, Agi) + equipamentSettings.AttackEquip.Crit;
            }
        }

        /// <summary>
        /// Unlike the other derived stats, Vel takes nothing from equipment.
        /// </summary>
        public float Vel
        {
            get
            {
                return CalcAttr(AgiBonus, Agi);
            }
        }


        float lvl;
        public float Lvl
        {
            get
            {
                return this.lvl;
            }
            set
            {
                this.lvl = value;
            }
        }

        /// <summary>
        /// Spends the unspent points one at a time, cycling For, Int, Agi, Vit, Luk, Des: index
        /// starts at 1 and wraps from 6 to 0, so 3 points give +1 each to For, Int and Agi. The
        /// loop runs while i &lt; Attr, so a fractional Attr such as 2.5 still spends 3 points;
        /// Attr is then zeroed.
        /// </summary>
        public void AutoDistribution()
        {
            int index = 1;
            int div = 6;

            for (int i = 0; i < Attr; i++)
            {
                
                if (index == div) index = 0;

                if (index % div == 1) For += 1;
                if (index % div == 2) Int += 1;
                if (index % div == 3) Agi += 1;
                if (index % div == 4) Vit += 1;
                if (index % div == 5) Luk += 1;
                if (index % div == 0) Des += 1;

                index++;

            }

            this.Attr = 0;

        }

        public float MaxLvl { get; set; }

        float exp = 0;
        public float Exp
        {
            get
            {
                return this.exp;
            }
            set
            {
                this.exp = value;

                // At most one level is gained per assignment, even if value would pass several
                // thresholds, because ChangeLevel resets Exp to 0.
                if (exp > NextExp)
                {
                    ChangeLevel(lvl + 1);
                }
            }
        }
        public float NextExp
        {
            get
            {
                // The threshold grows roughly with the square of the next level: level 1 needs 2 ×
                // 357 × (2 / 2) = 714, level 2 needs 3 × 357 × 1.5 = 1606.5.
                if (Lvl < MaxLvl)
                {
                    return (Lvl + 1) * IncreaseExp * ((Lvl + 1) / 2);
                }
                else
                {
                    // At or above MaxLvl the threshold equals the current Exp, so the strict >
                    // check in the setter can never pass and levelling stops.
                    return this.Exp;
                }
            }
        }

        public float IncreaseExp
        {
            get
            {
                return this.increaseExp;
            }
        }

        public float Attr
        {
            get;
            set;
        }

        public float IncreaseAttr
        {
            get
            {
                return this.increaseAttr;
            }
        }

        public float HP
        {
            get;
            set;
        }

        public float SP
        {
            get;
            set;
        }

        public float MaxHP
        {
            get
            {
                // The level-scaled increase acts as the bonus term, and For plus ForBonus is the
                // only averaged component; e.g. level 3 with For 2 gives (2 + 345) × 1 = 347.
                return CalcAttr(Lvl * IncreaseHP, For + ForBonus);
            }
        }

        public float MaxSP
        {
            get
            {
                return CalcAttr(Lvl * IncreaseSP, Int + IntBonus);
            }
        }

        public float IncreaseHP
        {
            get;
            set;
        }

        public float IncreaseSP
        {
            get;
            set;
        }

        public float IncreaseAtq
        {
            get;
            set;
        }

        public float IncreaseAtqM
        {
            get;
            set;
        }


        public float MinAtq
        {
            get
            {
                // Each Max variant is 1.5 times its Min; e.g. Atq 4 with IncreaseAtq 10 gives a
                // range of 40 to 60.
                return this.Atq * IncreaseAtq;
            }
        }

        public float MaxAtq
        {
            get
            {
                return this.Atq * IncreaseAtq * 1.5f;
            }
        }

        public float MinAtqM
        {
            get
            {
                return this.AtqM * IncreaseAtqM;
            }
        }
        public float MaxAtqM
        {
            get
            {
                return this.AtqM * IncreaseAtqM * 1.5f;
            }
        }

        public float MinDef
        {
            get
            {
                return this.Def * IncreaseDef;
            }
        }

        public float MaxDef
        {
            get
            {
                return this.Def * IncreaseDef * 1.5f;
            }
        }

        public float MinDefM
        {
            get
            {
                return this.DefM * IncreaseDefM;
            }
        }

        public float MaxDefM
        {
            get
            {
                return this.DefM * IncreaseDefM * 1.5f;
            }
        }

        public float IncreaseDef
        {
            get;
            set;
        }

        public float IncreaseDefM
        {
            get;
            set;
        }

        /// <summary>
        /// Maps a status enum to its derived stat; any value not listed returns 0.
        /// </summary>
        public float this[AttributeStatusEnum attStatusEnum]
        {
            get
            {
                if (attStatusEnum == AttributeStatusEnum.Atq)
                {
                    return Atq;
                }
                if (attStatusEnum == AttributeStatusEnum.AtqM)
                {
                    return AtqM;
                }
                if (attStatusEnum == AttributeStatusEnum.Crit)
                {
                    return Crit;
                }
                if (attStatusEnum == AttributeStatusEnum.Def)
                {
                    return Def;
                }
                if (attStatusEnum == AttributeStatusEnum.DefM)
                {
                    return DefM;
                }
                if (attStatusEnum == AttributeStatusEnum.Esq)
                {
                    return Esq;
                }
                if (attStatusEnum == AttributeStatusEnum.Prec)
                {
                    return Prec;
                }
                if (attStatusEnum == AttributeStatusEnum.Vel)
                {
                    return Vel;
                }

                return 0f;
            }
        }

        #endregion

        #region METHODS
        /// <summary>
        /// Dividing each term by the length inside the loop yields the mean of attrComp; with no
        /// components the loop is skipped and the result is attrBonus × MaximizeFactor.
        /// </summary>
        private float CalcAttr(float attrBonus, params float[] attrComp)
        {
            float attrValue = 0;

            foreach (float f in attrComp)
            {
                attrValue += f / attrComp.Length;
            }

            attrValue = (attrValue + attrBonus)*MaximizeFactor;

            return attrValue;
        }

        public float HPPercent
        {
            get
            {
                // If MaxHP is 0, the float division gives Infinity or NaN instead of throwing.
                return (HP / MaxHP) * 100; 
            }
        }

        public float SPPercent
        {
            get
            {
                return (SP / MaxSP) * 100;
            }
        }

        #endregion

        public float MaximizeFactor
        {
            get
            {
                return maximizeFactor;
            }
            set
            {
                maximizeFactor = value;
            }
        }

        public float TotalAttr
        {
            get
            {
                // Counts points granted by level alone, not the unspent Attr; levelling one step
                // at a time from 1 grants 3 at creation plus 3 per level, matching 3 × Lvl.
                return Lvl * increaseAttr;
            }
        }

        /// <summary>
        /// Backing field for MaximizeFactor; stays 0 until the constructor sets it.
        /// </summary>
        float maximizeFactor;
    }
}
