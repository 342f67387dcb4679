/*
 * Plane shape for the 3D shape drawer; its vertex array is sized to 18 entries at construction,
 * and its draw call casts the shape's object to a collision plane, throwing if it is another type.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Physics3D.Internal;

namespace Nucleus.Rendering
{
    public class Shape_Plane3D : IShape
    {
        public VertexPositionColor[] Vertices { get; set; }
        public bool UseVertexColor { get; set; }

        public Shape_Plane3D()
        {
            UseVertexColor = false;
            Vertices = new VertexPositionColor[3 * 3 * 2];
        }

        public void Draw(ShapeColor shape, ICamera3D Camera, ShapeDrawer drawer, Effect effect)
        {
            CollisionPlane3D plane = (CollisionPlane3D)shape.Object;
        }
    }
}
