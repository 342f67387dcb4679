/*
 * Callback delegate that receives a single NucleusModelMeshData and returns nothing.
 */
namespace Nucleus
{
    public delegate void SetNucleusModelMeshData(NucleusModelMeshData mesh);
}
