using System;
using Microsoft.Xna.Framework;

namespace Nucleus.Physics3D
{
    /// <summary>
    /// Vertex + Index.
    /// </summary>
    public class ColliderSettings
    {
        /// <summary>
        /// Vertices of the collider.
        /// </summary>
        public Vector3[] Vertices { get;  set; }

        /// <summary>
        /// Indices of collider.
        /// </summary>
        public int[] Indices { get;  set; }
    }
}
