/*
 * Allocates GPU storage for drawing particles as textured quads. Particles holds four vertices per
 * particle, sized to match the dynamic vertex buffer it is written into, and the index buffer is
 * built once because quad topology never changes.
 */
namespace Nucleus
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class ParticleBasicData
    {
        public DynamicVertexBuffer VertexBuffer { get; set; }
        public IndexBuffer IndexBuffer { get; set; }

        public VertexPositionColorTexture[] Particles;

        public ParticleBasicData( int particles )
        {
            Particles = new VertexPositionColorTexture[particles * 4];

            VertexBuffer = new DynamicVertexBuffer( Core.Instance.GraphicsDevice, VertexPositionColorTexture.VertexDeclaration, this.Particles.Length, BufferUsage.None );

            ushort[] indices = new ushort[particles * 6];
            // Each particle draws two triangles from its four vertices; particle 1, for example,
            // uses vertices 4 to 7 and gets indices 4,5,6 and 6,7,4.
            for ( int i = 0; i < particles; i++ )
            {
                indices[i * 6] = (ushort)( i * 4 );
                indices[i * 6 + 1] = (ushort)( i * 4 + 1 );
                indices[i * 6 + 2] = (ushort)( i * 4 + 2 );
                indices[i * 6 + 3] = (ushort)( i * 4 + 2 );
                indices[i * 6 + 4] = (ushort)( i * 4 + 3 );
                indices[i * 6 + 5] = (ushort)( i * 4 );
            }
            IndexBuffer = new IndexBuffer( Core.Instance.GraphicsDevice, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly );
            IndexBuffer.SetData( indices );
        }
    }
}
