/*
 * Draws axis-aligned bounding boxes as wireframes by reusing one cube mesh kept in GPU buffers.
 * The constructor builds that cube once, from -1 to 1 on every axis, using
 * Core.Instance.GraphicsDevice, so the device must already exist. Draw reads a BoundingBox from
 * the shape and fits the cube to it through the effect's World matrix. It then draws the 12 edges
 * in each effect pass and resets World afterwards.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    public class Shape_BoundingBox : IShape
    {
        public bool UseVertexColor
        {
            get;
            set;
        }

        public VertexBuffer VertexBuffer
        {
            get;
            protected set;
        }

        public IndexBuffer IndexBuffer
        {
            get;
            protected set;
        }

        public Shape_BoundingBox()
        {
            // Each index pair is one edge: corners 0-3 form one loop, corners 4-7 form another,
            // and each corner i is joined to corner i+4.
            short[] indices = new short[] 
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

            VertexBuffer = new VertexBuffer(Core.Instance.GraphicsDevice,
                VertexPositionColor.VertexDeclaration, 8, BufferUsage.WriteOnly);

            IndexBuffer = new IndexBuffer(Core.Instance.GraphicsDevice,
                IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);

            IndexBuffer.SetData<short>(indices);
            // A box of half-size 1 lets Draw scale by half the target size: for Min (0,0,0) and
            // Max (4,2,2), the scale is (2,1,1) and the centre is (2,1,1), so the cube spans 0..4,
            // 0..2, 0..2.
            BoundingBox box = new BoundingBox(-Vector3.One, Vector3.One);
            Vector3[] corners = box.GetCorners();
            VertexPositionColor[] vertData = new VertexPositionColor[8];
            for (int i = 0; i < corners.Length; i++)
            {
                vertData[i].Position = corners[i];
                // The vertices stay white, so the visible colour comes from the effect.
                vertData[i].Color = Color.White;
            }
            VertexBuffer.SetData<VertexPositionColor>(vertData);
            UseVertexColor = false;
        }

        public void Draw(ShapeColor shape, ICamera3D Camera, ShapeDrawer drawer, Effect effect)
        {
            // The cast throws if shape.Object holds anything other than a BoundingBox.
            BoundingBox bx = (BoundingBox)shape.Object;

            GraphicsDevice device = Core.Instance.GraphicsDevice;
            device.SetVertexBuffer(VertexBuffer);
            device.Indices = IndexBuffer;

            if (effect is IEffectMatrices) {
                IEffectMatrices matEffect = (IEffectMatrices)effect;
                Vector3 translateDirection = (bx.Min + bx.Max) / 2;
                Vector3 scaleAmount = (bx.Max - bx.Min) / 2;
                // Scaling comes before translation, so the cube is resized about the origin and
                // then moved to the box centre.
                matEffect.World = Matrix.CreateScale(scaleAmount) * Matrix.CreateTranslation(translateDirection);
            }

            if (effect is BasicEffect) {
                BasicEffect basicEffect = (BasicEffect)effect;
                basicEffect.DiffuseColor = shape.Color.ToVector3();
            }

            for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
            {
                EffectPass pass = effect.CurrentTechnique.Passes[i];
                pass.Apply();
                // A line list uses two indices per line, so 24 indices give 12 edges.
                device.DrawIndexedPrimitives(PrimitiveType.LineList, 0, 0,
                    VertexBuffer.VertexCount, 0, IndexBuffer.IndexCount / 2);
            }
            
            if (effect is IEffectMatrices) {
                IEffectMatrices matEffect = (IEffectMatrices)effect;
                // This stops later draws with the same effect from inheriting this box's
                // transform.
                matEffect.World = Matrix.Identity;
            }
            return;
        }
    }
}
