/*
 * Callback delegate that receives a mesh index and its NucleusModelMesh.
 */
namespace Nucleus
{
    public delegate void SetIntNucleusModelMesh(int index, NucleusModelMesh mesh);
}
