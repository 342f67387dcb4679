using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// Estructura que almacena la informacion de una malla de modelo
    /// La idea de estos archivos es hacer cargas lo mas rapido posible y con el menor consumo de proceso posible.
    /// </summary>
    public class NucleusModelMeshData
    {
        private int boneParentIndex;

        public OCTreeData OCTreeData;

        private BoundingSphere boundingSphere;
        private BoundingBox boundingBox;

        /// <summary>
        /// La lista de elementos en la malla. Aqui se guarda la informacion por parte de Position, Normal, Texcoords, Color, etc.
        /// </summary>
        public List<NucleusModelMeshElementData> Elements { get; set; }

        /// <summary>
        /// Returns the Array of the first Position element, or null if there is none. The cast
        /// throws InvalidCastException if that array is not a Vector3[].
        /// </summary>
        public Vector3[] GetPositionElementData()
        {
            for (int x = 0; x < Elements.Count; x++)
            {
                var element = Elements[x];
                if (element.Usage == VertexElementUsage.Position)
                {
                    return (Vector3[])element.Array;
                }
            }
            return null;
        }

        /// <summary>
        /// Informacion de los indices que componen a la malla
        /// </summary>
        public NucleusIndicesData Indices { get; set; }

        public int NumVertices { get; set; }

        /// <summary>
        /// Numero de elementos dibujados en la malla
        /// </summary>
        public int PrimitiveCount { get; set; }

        /// <summary>
        /// El indice en donde empieza la malla sobre los datos de todos los indices del modelo.
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// El indice en donde empieza la malla sobre los datos de todos los vertices del modelo.
        /// </summary>
        public int VertexOffset { get; set; }

        /// <summary>
        /// La matriz de transformacion para la malla actual.
        /// </summary>
        public Matrix World { get; set; }

        /// <summary>
        /// Informacion del material de la malla
        /// </summary>
        public NucleusModelMeshMaterialData Material { get; set; }

        public int BoneParentIndex
        {
            get { return boneParentIndex; }
            set { boneParentIndex = value; }
        }

        /// <summary>
        /// BoundingSphere and BoundingBox are structs, so the getter returns a copy. Changing the
        /// copy does not change the mesh; assign the property instead.
        /// </summary>
        public BoundingSphere BoundingSphere
        {
            get { return boundingSphere; }
            set { boundingSphere = value; }
        }

        public BoundingBox BoundingBox
        {
            get { return boundingBox; }
            set { boundingBox = value; }
        }

        /// <summary>
        /// Elements and Indices are never null after construction. Material and OCTreeData stay
        /// null until they are set.
        /// </summary>
        public NucleusModelMeshData()
        {
            Elements = new List<NucleusModelMeshElementData>();
            Indices = new NucleusIndicesData();
        }
    }
}
