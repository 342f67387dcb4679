/*
 * Contract for objects that are notified when deserialization begins and again when it ends.
 */
namespace Nucleus
{
    public interface NCustomSerialiable
    {
        void BeginDeserialization();
        void EndDeserialization();
    }
}
