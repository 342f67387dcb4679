/*
 * Lists the collision roles a physics object can take: Dynamic, Static or Trigger.
 */
namespace Nucleus
{
    public enum PhysicObjectType
    {
        Dynamic,
        Static,
        Trigger
    }
}
