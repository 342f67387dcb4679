/*
 * Holds one mesh's index, bounding sphere, start byte, matrix, effect and octree data, and uses
 * two events to tell listeners when its loading begins and when a loaded mesh is ready.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public class NucleusModelBoundingSphereData
    {
        public int MeshIndex;
        public BoundingSphere BoundingSphere;
        public long StartByte;
        public Matrix Matrix;
        public Effect CustomEffect;
        public NucleusModelMeshData Data;

        public bool Loading = false;

        public OCTreeData OCTreeData;

        public event SetNucleusModelMeshData BeginLoad;
        public event SetNucleusModelMesh OnLoad;

        public void BeginLoading(NucleusModelMeshData mesh)
        {
            // Each raiser checks for null, so it does nothing when no handler is attached.
            if (BeginLoad != null) BeginLoad(mesh);
        }
        public void Loaded(NucleusModelMesh mesh)
        {
            if (OnLoad != null) OnLoad(mesh);
        }
    }
}
