/*
 * Holds the loaded data of one model: its mesh collection, octree nodes and octree data, skinning
 * clips and bones, bind pose, bounding spheres, vertex and index counts, and the index element
 * size. The constructor creates only the mesh collection, the octree node list and the octree
 * data, so the other reference members start null.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Nucleus.Skinning;
using Nucleus.Physics3D;

namespace Nucleus
{
    /// <summary>
    /// this class stores the actual nucleus model data, will contain the meshes
    /// each mesh instance will have a vertex buffer + an index buffer
    /// </summary>
    public class NucleusModelData
    {
        public int TotalVertices, TotalIndices;
        public int TotalOCTreeNodes;
        public bool UseOnDemand;
        public bool Skinned;
        public Microsoft.Xna.Framework.Graphics.IndexElementSize IndexSize;

        public NucleusModelData()
        {
            this.MeshData = new NucleusModelMeshDataCollection();

            this.OCTreeNodes = new List<OCTreeNode>();

            this.OCTreeData = new OCTreeData();

            
        }



        /// <summary>
        /// Static, so shared by every instance; in this type it only grows, through TotalMeshes.
        /// </summary>
        public static float GeneralTotalMeshes { get; set; }
        public static float GeneralCurrentMeshes { get; set; }
        int totalMeshes;

        public NucleusModelMeshDataCollection MeshData { get; set; }
        public List<OCTreeNode> OCTreeNodes { get; set; }
        public OCTreeData OCTreeData { get; set; }


        public Dictionary<string, SkinnedAnimationClip> AnimationClips;
        public List<SkinnedBone> SkinnedBones;

        public List<NucleusModelBoundingSphereData> SphereData { get; set; }

        public Matrix[] BindPose { get; set; }

        public int TotalMeshes
        {
            get { return totalMeshes; }
            // Each assignment adds the new value to the shared static total, so assigning twice
            // counts the meshes twice.
            set { totalMeshes = value; GeneralTotalMeshes += totalMeshes; }
        }


        public void ApplyModifier(INucleusModelDataModifier mod)
        {
            mod.Apply(this);
        }
    }
}
