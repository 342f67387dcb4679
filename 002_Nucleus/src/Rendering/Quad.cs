/*
 * Holds a two-triangle quad spanning -1 to 1 in x and y, with its vertex and index buffers built
 * once in the constructor and drawn as an indexed triangle list. DrawFullQuad keeps one shared
 * instance, building a new one when none exists or either of its buffers has been disposed.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    public class Quad
    {
        public VertexBuffer VertexBuffer;
        public IndexBuffer IndexBuffer;

        public static Quad Instance { get; protected set; }

        public Quad()
        {
            VertexPositionTexture[] vertices =
            {
                new VertexPositionTexture(new Vector3(1,-1,0), new Vector2(1,1)),
                new VertexPositionTexture(new Vector3(-1,-1,0), new Vector2(0,1)),
                new VertexPositionTexture(new Vector3(-1,1,0), new Vector2(0,0)),
                new VertexPositionTexture(new Vector3(1,1,0), new Vector2(1,0)),
            };

            short[] indices =
            {
                0,1,2,
                2,3,0
            };

            // Write-only buffers are filled once here and only read by the device afterwards.
            VertexBuffer = new VertexBuffer(Core.Instance.GraphicsDevice, typeof(VertexPositionTexture), vertices.Length, BufferUsage.WriteOnly);
            VertexBuffer.SetData(vertices);

            IndexBuffer = new IndexBuffer(Core.Instance.GraphicsDevice, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData(indices);
        }

        /// <summary>
        /// Draws a quad. NOTE: This uses Indexedprimitives for drawing so VertexShader SEMANTIC = POSITION
        /// </summary>
        public virtual void DrawQuad()
        {
            var device = Core.Instance.GraphicsDevice;

            device.Indices = IndexBuffer;
            device.SetVertexBuffer(VertexBuffer);
            // Six indices give two triangles. The effect pass must already be applied by the
            // caller, because this method sets no shader.
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, VertexBuffer.VertexCount, 0, IndexBuffer.IndexCount / 3);
        }

        public static void DrawFullQuad()
        {
            // A disposed buffer also triggers a rebuild, so the shared quad recovers without
            // outside help.
            if (Instance == null || Instance.VertexBuffer.IsDisposed || Instance.IndexBuffer.IsDisposed)
            {
                Instance = new Quad();
            }

            Instance.DrawQuad();
        }
    }
}
