/*
 * Resolves a character's attack against nearby characters of the given enemy types. The action
 * picks the collision area: the attacker's bounds for a basic attack or for Special2, or the
 * selected force's frontal or global collider for Special1. Each character found goes through
 * AttributeHelper.Combat, gets a floating damage number above it, and is flagged dead once its HP
 * is 0 or below. The manager is one shared instance with a private constructor.
 */
using System.Collections.Generic;
using Nucleus;
using Microsoft.Xna.Framework;
using Futuron.Attribute;
using Microsoft.Xna.Framework.Input;
using Futuron.Screens;
using Futuron.Attribute.SpecialForce;

namespace Futuron.Battle
{
    public class BattleManager : BaseControl
    {
        public static readonly BattleManager Singleton = new BattleManager();
        private Character enemyTarget = null;

        private BattleManager()
        {
            
        }

        public void Attack(Character attackFrom, ActionControlEnum action, IEnumerable<CharacterTypeEnum> enemyTypes, Color colorDamage)
        {
            // An attacker killed while its blow was under way lands nothing.
            if (attackFrom.IsDead)
                return;

            // Empty by default, so an unlisted action, or a special with no selected force, loops
            // over nothing and deals no damage.
            IEnumerable<Character> actors = new List<Character>();

            IForceSettings forceSett = attackFrom.ForceSettings;

            if (action == ActionControlEnum.Attack)
            {
                actors = CharacterManager.GetEntitiesCollideds(attackFrom.Bounds, enemyTypes);
            }
            if (action == ActionControlEnum.Special1)
            {
                if (forceSett.SelectedForce1 != null)
                {
                    // Special1 uses a frontal or global collider, depending on the force's
                    // direction. Any other direction hits nothing. The frontal ray leaves the middle
                    // of the attacker's body the way it faces: a model looks down its +Z (Backward)
                    // axis.
                    if (forceSett.SelectedForce1.Diretion == PowerDirectionEnum.Front)
                    {
                        actors = CharacterManager.GetEntitiesCollideds(forceSett.SelectedForce1.GetFrontalCollider(attackFrom.Bounds.Center, Vector3.Normalize(attackFrom.World.Backward)), enemyTypes);
                    }
                    if (forceSett.SelectedForce1.Diretion == PowerDirectionEnum.Global)
                    {
                        actors = CharacterManager.GetEntitiesCollideds(forceSett.SelectedForce1.GetGlobalCollider(attackFrom.Position), enemyTypes);
                    }
                } 
            }
            if (action == ActionControlEnum.Special2)
            {
                if (attackFrom.ForceSettings.SelectedForce2 != null)
                {
                    actors = CharacterManager.GetEntitiesCollideds(attackFrom.Bounds, enemyTypes);
                }
            }
            
            foreach (var enemy in actors)
            {
                // Copied into interface-typed locals because Combat takes both sides by ref.
                IBattleInActor actFrom = attackFrom;
                IBattleInActor actTo = enemy;

                float damage = 0;

                if (action == ActionControlEnum.Attack)
                {
                    // Basic attacks use Atq with no force; both specials use AtqM together with
                    // their selected force.
                    AttributeHelper.Combat(ref actFrom, ref actTo, AttributeStatusEnum.Atq, null, out damage);
                }
                if (action == ActionControlEnum.Special1)
                {
                    if (attackFrom.ForceSettings.SelectedForce1 != null)
                        AttributeHelper.Combat(ref actFrom, ref actTo, AttributeStatusEnum.AtqM, attackFrom.ForceSettings.SelectedForce1, out damage);
                }
                if (action == ActionControlEnum.Special2)
                {
                    if (attackFrom.ForceSettings.SelectedForce2 != null)
                        AttributeHelper.Combat(ref actFrom, ref actTo, AttributeStatusEnum.AtqM, attackFrom.ForceSettings.SelectedForce2, out damage);
                }

                // Puts the number 20 units above the top of the enemy, measured up from its
                // Position by its Height.
                Vector3 position = enemy.Position + (Vector3.Up * (enemy.Height + 20));

                // The cast truncates toward zero for display, so 12.9 damage shows as 12.
                Effect3DManager.Singleton.AddAnimatedText(position,
                                                            ((int)damage).ToString(),
                                                            colorDamage);


                // Death is read from HP after Combat has run, so a blow that leaves exactly 0 HP
                // kills.
                if (actTo.Attributes.HP <= 0)
                {
                    actTo.IsDead = true;
                }

            }
        }

        /// <summary>
        /// Convenience overload that wraps a single enemy type in a list.
        /// </summary>
        public void Attack(Character attackFrom, ActionControlEnum action, CharacterTypeEnum enemyType, Color colorDamage)
        {
            Attack(attackFrom, action, new List<CharacterTypeEnum>() { enemyType }, colorDamage);
        }

        
        /// <summary>
        /// Toggles the target: a click with no target sets it, and any later click clears it,
        /// whichever actor was clicked.
        /// </summary>
        private void EventsManager_OnEnemyClick(Character actor)
        {
                enemyTarget = enemyTarget == null ? actor : null;
        }

    }
}
