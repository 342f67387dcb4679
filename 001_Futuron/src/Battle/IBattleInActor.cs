/*
 * Contract for an actor in battle, exposing attributes, force settings, its battle controller and
 * a dead flag.
 */
using Nucleus;
using Futuron.Attribute;
using Futuron.Attribute.SpecialForce;
using Futuron.Actor;

namespace Futuron.Battle
{
    public interface IBattleInActor
    {
		/// <summary>
		/// These two members share names and types with IAttributeInActor, so one property can
		/// satisfy both.
		/// </summary>
		IAttributeSettings Attributes { get; set; }
		IForceSettings ForceSettings { get; set; }
		ActorBattleControler ActorBattle { get; set; }
		bool IsDead { get; set; }
    }
}
