/*
 * Contract for an actor that exposes its attribute, special force and equipment settings as
 * replaceable properties.
 */
using Nucleus;
using Futuron.Attribute.SpecialForce;

namespace Futuron.Attribute
{
    public interface IAttributeInActor
    {
        IAttributeSettings Attributes { get; set; }
        IForceSettings ForceSettings { get; set; }
        IEquipamentSettings EquipamentSettings { get; set; }
        
    }
}
