/*
 * Plain data for one navigation triangle: three vertices, normal, center, roof height, a box and
 * child nodes, as public fields with no logic.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;


namespace Nucleus
{
    /// <summary>
    /// Represents a navigation mesh node.
    /// </summary>
    public class NavigationMeshNode
    {
        public Vector3 Vertex1;
        public Vector3 Vertex2;
        public Vector3 Vertex3;
        public Vector3 Normal;
        public Vector3 Center;
        public float RoofHeight;
        public BoundingBox Box;//Box for debug

        /// <summary>
        /// Nothing here creates this list, so it stays null until assigned.
        /// </summary>
        public List<NavigationMeshNode> Children;
    }
}
