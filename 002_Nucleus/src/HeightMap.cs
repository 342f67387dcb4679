namespace Nucleus
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Used for a height-mapped collision detection.
    /// </summary>
    public class HeightMap
    {
        /// <summary>
        /// Represents the width.
        /// </summary>
        public int Width;

        /// <summary>
        /// Represents the heigth.
        /// </summary>
        public int Height;

        /// <summary>
        /// Represents the height map.
        /// </summary>
        public float[,] Heights;

        /// <summary>
        /// Represents the normals
        /// </summary>
        public Vector3[,] Normals;

        /// <summary>
        /// The offset between height.
        /// </summary>
        public float OffsetBetweenHeights = 2.0f;

        /// <summary>
        /// Intersects the specified sphere.
        /// </summary>
        /// <param name="sphere">The sphere.</param>
        /// <param name="height">The height.</param>
        /// <param name="heightIndexX">The height index X.</param>
        /// <param name="heightIndexZ">The height index Z.</param>
        /// <returns></returns>
        public bool Intersects( BoundingSphere sphere, float height, int heightIndexX, int heightIndexZ )
        {
            // The grid point sits at x times spacing and minus z times spacing. It counts only
            // when it lies strictly inside the sphere; a point on the surface reports Intersects
            // and returns false.
            return sphere.Contains( new Vector3( heightIndexX * this.OffsetBetweenHeights, height, -heightIndexZ * this.OffsetBetweenHeights ) ) == ContainmentType.Contains;
        }

        /// <summary>
        /// Intersectses the specified sphere.
        /// </summary>
        /// <param name="sphere">The sphere.</param>
        /// <param name="heightIndexX">The height index X.</param>
        /// <param name="heightIndexZ">The height index Z.</param>
        /// <returns></returns>
        public bool Intersects( BoundingSphere sphere, int heightIndexX, int heightIndexZ )
        {
            // Both indices must lie within the grid read from the texture, or the array access
            // throws.
            float height = Heights[heightIndexX, heightIndexZ];
            return sphere.Contains( new Vector3( heightIndexX * this.OffsetBetweenHeights, height, -heightIndexZ * this.OffsetBetweenHeights ) ) == ContainmentType.Contains;
        }

        /// <summary>
        /// Reads from texture.
        /// </summary>
        /// <param name="Texture">The texture.</param>
        /// <param name="factor">The factor.</param>
        public void ReadFromTexture( Texture2D Texture, float factor )
        {
            this.Width = Texture.Width;
            this.Height = Texture.Height;

            Color[] Colors = new Color[this.Width * this.Height];
            // GetData needs exactly one Color per pixel, so the array length is Width times
            // Height.
            Texture.GetData( Colors );

            this.Heights = new float[this.Width, this.Height];
            for ( int x = 0; x < this.Width; x++ )
            {
                for ( int y = 0; y < this.Height; y++ )
                {
                    // Pixels are row-major, so (x, y) is at x + y * Width. Only red is used: R 128
                    // with factor 0.1 gives a height of 12.8.
                    this.Heights[x, y] = Colors[x + y * this.Width].R * factor;
                }
            }
        }
    }
}
