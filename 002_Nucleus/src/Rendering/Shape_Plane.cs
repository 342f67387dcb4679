/*
 * Draws a plane as a wireframe: a fixed 30 by 30 square around the point of the plane nearest the
 * origin, plus an arrow along the normal with a four-spoke head. All nine lines are rebuilt into
 * the reused 18-entry Vertices array on every Draw. They are drawn as one line list with whatever
 * World the effect currently holds.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    public class Shape_Plane : IShape
    {
        public VertexPositionColor[] Vertices
        {
            get;
            set;
        }

        public bool UseVertexColor
        {
            get;
            set;
        }

        public Shape_Plane()
        {
            UseVertexColor = true;
            // Nine lines of two endpoints each: four for the outline, one for the shaft, four for
            // the arrowhead.
            Vertices = new VertexPositionColor[6 * 3];
        }

        public void Draw(ShapeColor shape, ICamera3D Camera, ShapeDrawer drawer, Effect effect)
        {
            // shape.Object must box a Plane, otherwise the unboxing throws.
            Plane plane = (Plane)shape.Object;

            // Anchor point at -D along the normal, the point of the plane nearest the origin. D = -5
            // with normal (0,1,0) gives (0,5,0).
            Vector3 position = -plane.D * plane.Normal;
            // Half-extents, so the corners sit 15 units out along each local axis; maxSize is
            // their mean, 15.
            Vector2 size = new Vector2(15, 15);
            float maxSize = (size.X + size.Y) / 2;

            Matrix lookat = MatrixUtil.LookAt(position, position + plane.Normal);

            Vector3 p1 = Vector3.Transform(new Vector3(size.X, size.Y, 0), lookat);
            Vector3 p2 = Vector3.Transform(new Vector3(size.X, -size.Y, 0), lookat);
            Vector3 p3 = Vector3.Transform(new Vector3(-size.X, -size.Y, 0), lookat);
            Vector3 p4 = Vector3.Transform(new Vector3(-size.X, size.Y, 0), lookat);

            // Endpoint pairs (0,1) (2,3) (4,5) (6,7) trace p1-p2-p3-p4 and back to p1. The lookat
            // matrix already places them around position.
            Vertices[0].Position = p1;
            Vertices[0].Color = shape.Color;

            Vertices[1].Position = p2;
            Vertices[1].Color = shape.Color;

            // Shared corners are copied from earlier entries so the outline closes exactly.
            Vertices[2].Position = Vertices[1].Position;
            Vertices[2].Color = shape.Color;

            Vertices[3].Position = p3;
            Vertices[3].Color = shape.Color;

            Vertices[4].Position = Vertices[3].Position;
            Vertices[4].Color = shape.Color;

            Vertices[5].Position = p4;
            Vertices[5].Color = shape.Color;

            Vertices[6].Position = Vertices[0].Position;
            Vertices[6].Color = shape.Color;

            Vertices[7].Position = Vertices[5].Position;
            Vertices[7].Color = shape.Color;

            //normal
            float normalLength = maxSize * 0.5f;
            // The shaft runs from the anchor along the normal for half of maxSize, 7.5 units.
            Vertices[8].Position = position;
            Vertices[8].Color = shape.Color;

            Vertices[9].Position = position + plane.Normal * normalLength;
            Vertices[9].Color = shape.Color;

            float normalSize = maxSize * 0.2f;
            Vertices[10].Position = Vertices[9].Position;
            Vertices[10].Color = shape.Color;

            // Spoke offsets use world axes. Each spoke ends 3 units out along +X, -X, +Z or -Z and
            // 1.875 units below the tip in Y, whatever the normal's direction.
            Vertices[11].Position = Vertices[9].Position + new Vector3(normalSize, -normalLength * 0.25f, 0);
            Vertices[11].Color = shape.Color;

            Vertices[12].Position = Vertices[9].Position;
            Vertices[12].Color = shape.Color;

            Vertices[13].Position = Vertices[9].Position + new Vector3(-normalSize, -normalLength * 0.25f, 0);
            Vertices[13].Color = shape.Color;

            Vertices[14].Position = Vertices[9].Position;
            Vertices[14].Color = shape.Color;

            Vertices[15].Position = Vertices[9].Position + new Vector3(0, -normalLength * 0.25f, normalSize);
            Vertices[15].Color = shape.Color;

            Vertices[16].Position = Vertices[9].Position;
            Vertices[16].Color = shape.Color;

            Vertices[17].Position = Vertices[9].Position + new Vector3(0, -normalLength * 0.25f, -normalSize);
            Vertices[17].Color = shape.Color;

            for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
            {
                EffectPass pass = effect.CurrentTechnique.Passes[i];
                pass.Apply();
                GraphicsDevice device = Core.Instance.GraphicsDevice;
                // Length / 2 gives the nine line primitives.
                device.DrawUserPrimitives(PrimitiveType.LineList, Vertices,
                      0, Vertices.Length / 2);
            }
        }
    }
}
