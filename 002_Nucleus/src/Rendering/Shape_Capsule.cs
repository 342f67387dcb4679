/*
 * Draws a collision capsule as a wireframe. Three unit circles are prebuilt once as line
 * endpoints, then scaled and moved to each end point. A unit box held in GPU buffers is scaled to
 * the capsule's axis-aligned bounds. Construction builds both the circles and the box, and needs
 * Core.Instance.GraphicsDevice to exist. The drawing methods reuse the shared Vertices array and,
 * for a BasicEffect, leave World at identity afterwards.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    public class Shape_Capsule : IShape
    {
        public int SphereResolution
        {
            get;
            set;
        }

        /// <summary>
        /// Room for three circles of SphereResolution segments each, plus one spare per circle in
        /// case float steps of theta fall just short of TwoPi and run an extra iteration. A
        /// resolution of 32 gives 99 lines and 198 endpoints.
        /// </summary>
        public int SphereLineCount
        {
            get;
            set;
        }

        public Vector3[] UnitSphere
        {
            get;
            protected set;
        }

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

        public VertexBuffer  BoxVertexBuffer
        {
            get;
            protected set;
        }

        public IndexBuffer BoxIndexBuffer
        {
            get;
            protected set;
        }

        public Shape_Capsule()
        {
            SphereResolution = 32;
            // SphereLineCount is derived from SphereResolution only here. Both must agree before
            // InitializeSphere runs, since the array is sized by one and filled by the other.
            SphereLineCount = (SphereResolution + 1) * 3;
            UseVertexColor = true;

            InitializeSphere();
            InitializeBox();
        }

        /// <summary>
        /// Builds the box buffers DrawBoundingBox uses; it needs a graphics device.
        /// </summary>
        public void InitializeBox()
        {
            // Twelve edges as index pairs: ring 0-1-2-3, ring 4-5-6-7, and each i joined to i+4.
            // This matches GetCorners' order of one face's four corners followed by the opposite
            // face's four.
            short[] ib = { 0, 1, 1, 2, 2, 3, 3, 0, 0, 4, 1, 5, 2, 6, 3, 7, 4, 5, 5, 6, 6, 7, 7, 4 };

            BoxVertexBuffer = new VertexBuffer(Core.Instance.GraphicsDevice, VertexPositionColor.VertexDeclaration, 8, BufferUsage.WriteOnly);
            BoxIndexBuffer = new IndexBuffer(Core.Instance.GraphicsDevice, IndexElementSize.SixteenBits, ib.Length, BufferUsage.WriteOnly);

            BoxIndexBuffer.SetData(ib);

            // A box from -1 to 1, so DrawBoundingBox only has to scale by half the size and
            // translate to the center.
            BoundingBox box = new BoundingBox(-Vector3.One, Vector3.One);
            Vector3[] corners = box.GetCorners();
            VertexPositionColor[] vertices = new VertexPositionColor[8];
            for (int ix = 0; ix < corners.Length; ix++)
            {
                vertices[ix].Position = corners[ix];
                vertices[ix].Color = Color.White;
            }
            BoxVertexBuffer.SetData(vertices);
        }

        public void InitializeSphere()
        {
            // Any slots the loops don't reach stay at zero and are drawn as zero-length lines at
            // the center.
            UnitSphere = new Vector3[SphereLineCount * 2];
            Vertices = new VertexPositionColor[UnitSphere.Length];
            float deltaTheta = MathHelper.TwoPi / SphereResolution;

            int index = 0;
            // Each step stores the two endpoints of one segment, first around the XY plane, then
            // XZ, then YZ.
            for (float theta = 0; theta < MathHelper.TwoPi; theta += deltaTheta)
            {
                UnitSphere[index++] = new Vector3((float)Math.Cos(theta),
                    (float)Math.Sin(theta), 0);
                UnitSphere[index++] = new Vector3((float)Math.Cos(theta + deltaTheta),
                    (float)Math.Sin(theta + deltaTheta), 0);
            }

            for (float theta = 0; theta < MathHelper.TwoPi; theta += deltaTheta)
            {
                UnitSphere[index++] = new Vector3((float)Math.Cos(theta), 0,
                    (float)Math.Sin(theta));
                UnitSphere[index++] = new Vector3((float)Math.Cos(theta + deltaTheta), 0,
                    (float)Math.Sin(theta + deltaTheta));
            }

            for (float theta = 0; theta < MathHelper.TwoPi; theta += deltaTheta)
            {
                UnitSphere[index++] = new Vector3(0, (float)Math.Cos(theta),
                    (float)Math.Sin(theta));
                UnitSphere[index++] = new Vector3(0, (float)Math.Cos(theta + deltaTheta),
                    (float)Math.Sin(theta + deltaTheta));
            }
        }

        public void Draw(ShapeColor shape, ICamera3D Camera, ShapeDrawer drawer, Effect effect)
        {
            // shape.Object must be a CollisionCapsule, or the cast throws.
            Physics3D.Internal.CollisionCapsule capsule = (Physics3D.Internal.CollisionCapsule)shape.Object;
            Vector3 direction = Vector3Util.Direction(capsule.Start, capsule.End);
            // Circles are drawn at both end points, then a box enclosing the whole capsule. Start
            // (0,0,0), end (0,4,0) and radius 1 give a box from (-1,-1,-1) to (1,5,1).
            DrawHemisphere(capsule.Start, -direction,
                capsule.Radius , effect, shape.Color);
            DrawHemisphere(capsule.End, direction,
                capsule.Radius, effect, shape.Color);

            BoundingBox aabb = new BoundingBox(Vector3.Min(capsule.Start, capsule.End) - new Vector3(capsule.Radius), Vector3.Max(capsule.Start, capsule.End) + new Vector3(capsule.Radius));
            DrawBoundingBox(aabb, effect, shape.Color);
        }

        public void DrawHemisphere(Vector3 center, Vector3 normal, float radius, Effect effect,
            Color color)
        {
            // Each call overwrites the shared Vertices and draws them before returning, so the two
            // end points never need separate storage.
            for (int i = 0; i < Vertices.Length; i++)
            {
                Vector3 pos = UnitSphere[i] * radius + center;
                Vertices[i] = new VertexPositionColor(pos, color);
            }

            for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
            {
                EffectPass pass = effect.CurrentTechnique.Passes[i];
                pass.Apply();
                GraphicsDevice device = Core.Instance.GraphicsDevice;
                // Vertices holds endpoint pairs, so the line count is half the vertex count.
                device.DrawUserPrimitives(PrimitiveType.LineList, Vertices,
                      0, Vertices.Length / 2);
            }

            // Reset effect transforms that may have been altered for rendering primitives (but not all effects need this)
            if (effect is BasicEffect)
            {
                BasicEffect e = (BasicEffect)effect;
                e.World = Matrix.Identity;
            }
        }

        public void DrawBoundingBox(BoundingBox box, Effect effect, Color color)
        {
            GraphicsDevice graphicsDevice = Core.Instance.GraphicsDevice;
            graphicsDevice.SetVertexBuffer(BoxVertexBuffer);
            graphicsDevice.Indices = BoxIndexBuffer;
            if (effect is IEffectMatrices)
            {
                IEffectMatrices e = (IEffectMatrices)effect;
                // With a box from (0,0,0) to (4,2,2), the center is (2,1,1) and the half-size is
                // (2,1,1). These map the unit corners -1 and 1 onto 0 and 4 on X.
                Vector3 center = (box.Min + box.Max) / 2f;
                Vector3 size = (box.Max - box.Min) / 2;
                e.World = Matrix.CreateScale(size) * Matrix.CreateTranslation(center);
            }

            if (effect is BasicEffect)
            {
                ((BasicEffect)effect).DiffuseColor = color.ToVector3();
            }

            for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
            {
                EffectPass pass = effect.CurrentTechnique.Passes[i];
                pass.Apply();

                // 8 vertices and 12 lines, taken from the 24 indices.
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.LineList, 0, 0, 8, 0, 12);
            }

            // Reset effect transforms that may have been altered for rendering primitives (but not all effects need this)
            if (effect is IEffectMatrices)
            {
                IEffectMatrices e = (IEffectMatrices)effect;
                e.World = Matrix.Identity;
            }
        }
    }
}
