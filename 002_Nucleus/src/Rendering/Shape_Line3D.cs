/*
 * Draws one 3D line segment. A two-vertex array is reused: each Draw overwrites both ends and
 * their color from the shape's Line3D data, tints a BasicEffect's diffuse color to match, and
 * draws one line-list primitive per effect pass. The caller supplies the effect and must set its
 * matrices.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    public class Shape_Line3D : IShape
    {
        /// <summary>
        /// Gets the vertices used.
        /// </summary>
        public VertexPositionColor[] Vertices { get; protected set; }
        /// <summary>
        /// Use vertex color if applies.
        /// </summary>
        public bool UseVertexColor { get; set; }
        public Shape_Line3D()
        {
            // These defaults are replaced by the start and end of the line on every Draw call.
            Vertices = new VertexPositionColor[2];
            Vertices[0] = new VertexPositionColor(Vector3.Zero, Color.White);
            Vertices[1] = new VertexPositionColor(Vector3.Forward, Color.White);
            UseVertexColor = true;
        }
        public void Draw(ShapeColor shape, ICamera3D Camera, ShapeDrawer drawer, Effect effect)
        {
            var data = (Line3D)shape.Object;
            var _graph = Core.Instance.GraphicsDevice;
            Vertices[0].Position = data.Start;
            Vertices[0].Color = data.Color;
            Vertices[1].Position = data.End;
            Vertices[1].Color = data.Color;
            // Other effect types get no diffuse tint and rely on the vertex colors alone.
            if (effect is BasicEffect)
            {
                BasicEffect be = (BasicEffect)effect;
                be.DiffuseColor = data.Color.ToVector3();
            }
            for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
            {
                EffectPass pass = effect.CurrentTechnique.Passes[i];
                pass.Apply();
                // A primitive count of 1 draws one line from the two vertices.
                _graph.DrawUserPrimitives(PrimitiveType.LineList, Vertices, 0, 1);
            }
        }
    }
}
