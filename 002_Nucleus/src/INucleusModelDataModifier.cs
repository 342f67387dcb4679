/*
 * Contract for objects that alter the NucleusModelData instance passed to Apply.
 */
namespace Nucleus
{
    public interface INucleusModelDataModifier
    {
        void Apply(NucleusModelData data);
    }
}
