using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Nucleus
{
    /// <summary>
    /// The world where all objects exist. Also contains some level properties, like navigation mesh nodes.
    /// </summary>
    public class World
    {
        /* meshNodes é a Lista de Triangulos da Mesh. Tem que ser uma lista para poder subdividir triangulos caso seja preciso.
         * navMeshNodes são os triangulos válidos para um Navigation Mesh.
         * nonNavMeshNodes são os triangulos que não podem ser utilizados no Navigation Mesh.
        */
        private List<MeshNode> meshNodes = new List<MeshNode>();
        private Dictionary<string, MeshNode> navMeshNodes = new Dictionary<string, MeshNode>();
        private Dictionary<string, MeshNode> nonNavMeshNodes = new Dictionary<string, MeshNode>();
        private float radius = 50.0f;

        /// <summary>
        /// Radius of everything in this world.
        /// </summary>
        public float Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        /// <summary>
        /// Builds a world.
        /// </summary>
        /// <param name="model">The world model (Static piece).</param>
        /// <param name="radius">Radius of everything in this world.</param>
        /// <param name="preCheckNeighbors">Indicates if you should pre-check all mesh neighbors beforehand.
        /// Note that this may cause other actors to load slower on device, but could also speed-up AI logic
        /// since you don't have to pre-calculate neighbors after all.</param>
        public World(Model model, float radius, bool preCheckNeighbors)
        {
            this.radius = radius;
            BuildWorld(model, preCheckNeighbors);
        }

        /// <summary>
        /// Splits every model triangle into MeshNodes no larger than the world radius, keeps the
        /// walkable ones in navMeshNodes and puts every other node in nonNavMeshNodes.
        /// </summary>
        private void BuildWorld(Model model, bool preCheckNeighbors)
        {
            //Pega os Vertices e os Indices
            Vector3[] vertlist;
            int[] indexlist;
            ModelExtensions.GetVerticesAndIndices(model, out vertlist, out indexlist);
            //Subdividimos os triangulos com radius maior que o radius do mundo.

            for (int i = 0; i < indexlist.Length; i += 3)
            {
                // Each group of three indices is one triangle, so the index count is taken to be a
                // multiple of three.
                MeshNode triangleNode = new MeshNode(this, vertlist[indexlist[i]],
                        vertlist[indexlist[i + 1]],
                        vertlist[indexlist[i + 2]]);
                // A triangle whose bounding sphere is wider than the world radius is replaced by
                // the smaller pieces TriangleMultiply returns.
                if (triangleNode.BoundSphere.Radius > this.radius)
                {
                    var list = TriangleUtil.TriangleMultiply(this.radius, new Triangle3D()
                    {
                        Vertex0 = triangleNode.Vertex0,
                        Vertex1 = triangleNode.Vertex1,
                        Vertex2 = triangleNode.Vertex2,
                    });

                    for (int s = 0; s < list.Count; s++)
                    {
                        Triangle3D t = list[s];

                        MeshNode pieceNode = new MeshNode(this, t.Vertex0, t.Vertex1, t.Vertex2);

                        meshNodes.Add(pieceNode);
                    }
                }
                else
                {
                    meshNodes.Add(triangleNode);
                }
            }
            //ok, removemos os nodes muito grandes da lista. 
            for (int j = meshNodes.Count - 1; j >= 0; j--)
            {
                MeshNode meshNode = meshNodes.ElementAt(j);

                if (meshNode.BoundSphere.Radius > this.radius)
                {
                    meshNodes.Remove(meshNode);
                }
            }

            //agora filtramos a lista de triangulos validos para Navigation mesh (triangulos que podem ser utilizado em uma Nav Mesh). 
            var navCandidates = meshNodes.Where(m => (m.Angle >= 40) &&
                                          (m.Angle <= 120));

            for (int i = 0; i < navCandidates.Count(); i++)
            {
                var node = navCandidates.ElementAt(i);

                // Add throws if two nodes have the same ID.
                navMeshNodes.Add(node.ID, node);
            }

            //ok vamos verificar as mesh que não tem nenhum vizinho e remove-las da NavigationMesh
            if (preCheckNeighbors)
            {
                for (int i = 0; i < navMeshNodes.Count; i++)
                {
                    var entry = navMeshNodes.ElementAt(i);
                    entry.Value.CalculeNeighbors();
                }

                // Runs backwards for the same reason as above: nav nodes with no neighbours are
                // removed as isolated.
                for (int i = navMeshNodes.Count - 1; i >= 0; i--)
                {
                    var entry = navMeshNodes.ElementAt(i);

                    if (entry.Value.Neighbors.Count == 0)
                    {
                        navMeshNodes.Remove(entry.Key);
                    }
                }
            }



            //filtramos a lista para nodes que não podem ser utilizados na NavigationMesh.
            var nonNavNodes = meshNodes.Where(m => !navMeshNodes.ContainsKey(m.ID));

            //Colocamos na Lista NonNavigationNodes
            for (int i = 0; i < nonNavNodes.Count(); i++)
            {
                var node = nonNavNodes.ElementAt(i);

                nonNavMeshNodes.Add(node.ID, node);
            }
        }

        public List<MeshNode> MeshNodes
        {
            get { return meshNodes; }
        }

        public Dictionary<string, MeshNode> NavMeshNodes
        {
            get { return navMeshNodes; }
        }

        public Dictionary<string, MeshNode> NonNavMeshNodes
        {
            get { return nonNavMeshNodes; }
        }
    }
}
