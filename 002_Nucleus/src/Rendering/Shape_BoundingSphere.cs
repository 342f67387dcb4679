using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Nucleus.Rendering
{
    public class Shape_BoundingSphere : IShape
    {
        /// <summary>
        /// The "tesselation" level of the sphere. Higher value = smoother
        /// </summary>
        public int SphereResolution { get; set; }

        /// <summary>
        /// The amountof lines to draw the sphere. Each circle is composed of
        /// SphereResolution + 1 lines (to close the circle)
        /// </summary>
        public int SphereLineCount { get; set; }

        /// <summary>
        /// Array containing a unit sphere (radius == 1)
        /// </summary>
        public Vector3[] UnitSphere { get; protected set; }

        /// <summary>
        /// Buffer containing the vertices to draw the sphere
        /// </summary>
        public VertexPositionColor[] Vertices { get; set; }

        /// <summary>
        /// CTOR
        /// </summary>
        public Shape_BoundingSphere()
        {
            SphereResolution = 32;
            // Three circles of 33 segments each: (32 + 1) * 3 = 99 lines, and 198 endpoints in
            // UnitSphere.
            SphereLineCount = (SphereResolution + 1) * 3;
            UseVertexColor = true;
            InitializeSphere();
        }

        public void InitializeSphere()
        {
            // Each line needs two points, so the array holds twice the line count. Changing
            // SphereResolution afterwards needs this method to run again.
            UnitSphere = new Vector3[SphereLineCount * 2];
            Vertices = new VertexPositionColor[UnitSphere.Length];

            float angleDelta = MathHelper.TwoPi / (float)SphereResolution;

            int pointCount = 0;
            float angle = 0.0f;

            // Comparing floats means float drift could add or drop one step; the + 1 per circle in
            // the line count leaves room for an extra step. Each step stores a segment from angle
            // to angle + angleDelta, giving a closed circle in the XY plane.
            while (angle < MathHelper.TwoPi)
            {
                UnitSphere[pointCount++]
                    = new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0);

                UnitSphere[pointCount++]
                    = new Vector3((float)Math.Cos(angle + angleDelta), (float)Math.Sin(angle + angleDelta), 0);

                angle += angleDelta;
            }

            angle = 0.0f;

            // The same circle in the XZ plane.
            while (angle < MathHelper.TwoPi)
            {
                UnitSphere[pointCount++]
                    = new Vector3((float)Math.Cos(angle), 0, (float)Math.Sin(angle));

                UnitSphere[pointCount++]
                    = new Vector3((float)Math.Cos(angle + angleDelta), 0, (float)Math.Sin(angle + angleDelta));

                angle += angleDelta;
            }

            angle = 0.0f;

            // The same circle in the YZ plane.
            while (angle < MathHelper.TwoPi)
            {
                UnitSphere[pointCount++]
                    = new Vector3(0, (float)Math.Cos(angle), (float)Math.Sin(angle));

                UnitSphere[pointCount++]
                    = new Vector3(0, (float)Math.Cos(angle + angleDelta), (float)Math.Sin(angle + angleDelta));

                angle += angleDelta;
            }
        }

        #region IShape Members

        /// <summary>
        /// Indicates if this shape should use the vertex color (set to false if Effect Material uses texture)
        /// </summary>
        public bool UseVertexColor { get; set; }

        /// <summary>
        /// Draws a shape using an effect, color, and object
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="Camera"></param>
        public void Draw(ShapeColor shape, ICamera3D Camera, ShapeDrawer drawer, Effect effect)
        {
            BoundingSphere sphere = (BoundingSphere)shape.Object;
            // Scaling and moving the unit sphere every draw means one vertex array serves any
            // sphere. shape.Object must be a BoundingSphere or the cast throws.
            for (int i = 0; i < Vertices.Length; i++)
            {
                Vector3 position = UnitSphere[i] * sphere.Radius + sphere.Center;
                Vertices[i] = new VertexPositionColor(position, shape.Color);
            }

            if (effect is BasicEffect)
            {
                var e = (BasicEffect)effect;
                // BasicEffect only takes a color through DiffuseColor; other effects are expected
                // to read the vertex color.
                e.DiffuseColor = shape.Color.ToVector3();
            }

            for (int k = 0; k < effect.CurrentTechnique.Passes.Count; k++)
            {
                var pass = effect.CurrentTechnique.Passes[k];
                pass.Apply();

                var device = Core.Instance.GraphicsDevice;
                // A LineList takes two vertices per line, so the primitive count is half the
                // vertex count.
                device.DrawUserPrimitives(PrimitiveType.LineList, Vertices, 0, Vertices.Length / 2);
            }
        }
        #endregion
    }
}
