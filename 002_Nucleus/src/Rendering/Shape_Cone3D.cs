/*
 * Draws a cone as a wire frame, with its base circle at the cone's Target and its apex at
 * Position. InitializeSphere precomputes two copies of a unit circle in the XY plane as pairs of
 * line-segment endpoints. Draw rotates and scales the first copy into the base ring and turns the
 * second into rim-to-apex lines. It then sends the whole vertex array as a LineList through each
 * pass of the given effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    public class Shape_Cone3D : IShape
    {
        public int SphereResolution { get; set; }

        public int SphereLineCount { get; set; }

        public Vector3[] UnitSphere { get; protected set; }

        public VertexPositionColor[] Vertices { get; set; }

        public bool UseVertexColor { get; set; }

        private int bottomCircle;
        
        public Shape_Cone3D()
        {
            SphereResolution = 32;
            // Each circle takes two vertices per segment. The +1 leaves room for one extra
            // segment, which float accumulation of the angle step can add. With a resolution of 32
            // this gives 99, so UnitSphere holds 198 points.
            SphereLineCount = (SphereResolution + 1) * 3;
            UseVertexColor = true;
            InitializeSphere();
        }

        public void InitializeSphere()
        {
            UnitSphere = new Vector3[SphereLineCount * 2];

            Vertices = new VertexPositionColor[UnitSphere.Length];

            float delta = MathHelper.TwoPi / SphereResolution;

            int index = 0;
            for (float a = 0; a < MathHelper.TwoPi; a += delta)
            {
                UnitSphere[index++] = new Vector3((float)Math.Cos(a), (float)Math.Sin(a), 0);
                UnitSphere[index++] = new Vector3((float)Math.Cos(a + delta), (float)Math.Sin(a + delta), 0);
            }

            // Index where the second circle starts; both loops write in pairs, so it is even.
            bottomCircle = index;

            for (float a = 0; a < MathHelper.TwoPi; a += delta)
            {
                UnitSphere[index++] = new Vector3((float)Math.Cos(a), (float)Math.Sin(a), 0);
                UnitSphere[index++] = new Vector3((float)Math.Cos(a + delta), (float)Math.Sin(a + delta), 0);
            }
        }


        public void Draw(ShapeColor shape, ICamera3D Camera, ShapeDrawer drawer, Effect effect)
        {
            var cone = (Cone3D)shape.Object;

            // The up vector switches to Right when the axis is nearly vertical, since an up vector
            // parallel to the forward axis gives no valid rotation.
            Vector3 axis = Vector3Util.Direction(cone.Position, cone.Target);

            // Turns the base circle, made in the XY plane, to face along the cone's axis.
            Matrix transformMatrix = Matrix.CreateWorld(Vector3.Zero, axis, Math.Abs(axis.Y) < 0.99f ? Vector3.Up : Vector3.Right);

            int i;
            for (i = 0; i < bottomCircle; i++)
            {
                // The matrix has no translation, so scaling after the rotation gives the same
                // ring. Adding Target places the base at the cone's far end.
                Vector3 v = Vector3.Transform(UnitSphere[i], transformMatrix) * cone.BaseRadius;
                v += cone.Target;
                Vertices[i] = new VertexPositionColor(v, shape.Color);
            }

            if (effect is BasicEffect)
            {
                var basicEffect = (BasicEffect)effect;
                basicEffect.DiffuseColor = shape.Color.ToVector3();
            }

            for (i = bottomCircle; i < bottomCircle * 2; i++)
            {
                Vector3 v;
                // Even entries are rim points and odd entries are the apex, so each LineList pair
                // is one side line from the rim to Position.
                if (i % 2 == 0)
                {
                    v = Vector3.Transform(UnitSphere[i], transformMatrix) * cone.BaseRadius;
                    v += cone.Target;
                }
                else
                {
                    v = cone.Position;
                }
                Vertices[i] = new VertexPositionColor(v, shape.Color);
            }

            for (int j = 0; j < effect.CurrentTechnique.Passes.Count; j++)
            {
                EffectPass pass = effect.CurrentTechnique.Passes[j];
                pass.Apply();
                var device = Core.Instance.GraphicsDevice;
                // Vertices.Length / 2 lines, since each line uses two consecutive vertices.
                device.DrawUserPrimitives(
                    PrimitiveType.LineList,
                    Vertices,
                    0,
                    Vertices.Length / 2
                    );
            }

        }

    }
}
