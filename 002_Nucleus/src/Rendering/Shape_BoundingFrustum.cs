using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Draws a BoundingFrustum as the twelve edges between its eight corners.
    /// </summary>
    public class Shape_BoundingFrustum : IShape
    {
        public bool UseVertexColor
        {
            get;
            set;
        }

        /// <summary>
        /// The eight corners, refilled from the frustum on every draw.
        /// </summary>
        public VertexPositionColor[] Vertices
        {
            get;
            protected set;
        }

        /// <summary>
        /// Line pairs in the corner order of GetCorners: the near ring 0-3, the four edges i to
        /// i + 4, then the far ring 4-7.
        /// </summary>
        public short[] Indices
        {
            get;
            protected set;
        }

        public Shape_BoundingFrustum()
        {
            Indices = new short[]
            {
                0, 1,
                1, 2,
                2, 3,
                3, 0,

                0, 4,
                1, 5,
                2, 6,
                3, 7,

                4, 5,
                5, 6,
                6, 7,
                7, 4
            };
            Vertices = new VertexPositionColor[8];
            UseVertexColor = false;
        }

        public void Draw(ShapeColor shape, ICamera3D Camera, ShapeDrawer drawer, Effect effect)
        {
            BoundingFrustum frustum = (BoundingFrustum)shape.Object;
            Vector3[] corners = frustum.GetCorners();
            for (int i = 0; i < corners.Length; i++)
            {
                Vertices[i] = new VertexPositionColor(corners[i], shape.Color);
            }

            if (effect is BasicEffect)
            {
                BasicEffect basicEffect = (BasicEffect)effect;
                basicEffect.DiffuseColor = shape.Color.ToVector3();
            }

            GraphicsDevice device = Core.Instance.GraphicsDevice;
            for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
            {
                EffectPass pass = effect.CurrentTechnique.Passes[i];
                pass.Apply();
                device.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.LineList,
                    Vertices, 0, Vertices.Length, Indices, 0, Indices.Length / 2);
            }
        }
    }
}
