/*
 * Callback delegate that receives a single NucleusModelMesh and returns nothing.
 */
namespace Nucleus
{
    public delegate void SetNucleusModelMesh(NucleusModelMesh mesh);
}
