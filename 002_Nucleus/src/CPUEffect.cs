/*
 * Subclasses project each vertex to a 2D screen position and colour each pixel, while the
 * lowercase helpers mirror shader intrinsics so effect code reads like HLSL. A null texture
 * samples as black.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Nucleus
{
    /// <summary>
    /// Base of the software effects: HLSL-like helpers; the shader stages come from each effect.
    /// </summary>
    public abstract class CPUEffect: ISoftwareEffect
    {
        public CPUEffect()
        {

        }

        public abstract Vector2 VertexShader(Vector3 inPosition, Vector2 inTexCoord, Vector3 inNormal, ISoftwareGraphicsDevice device);

        public abstract Color PixelShader(Vector3 position3D, Vector2 inTexCoord, Vector3 inNormal);

        public Color tex2D(SoftwareTextureColor texture, Vector2 texCoord)
        {
            if (texture == null) return Color.Black;
            // Coordinates past 1 wrap by subtracting the size, e.g. U 1.25 on a 64-wide texture
            // gives x 80, then 16.
            float x = texCoord.X * texture.Width;
            while (x >= texture.Width)
                x -= texture.Width;
            float y = texCoord.Y * texture.Height;
            while (y >= texture.Height)
                y -= texture.Height;
            // Casting to int truncates to the lower texel (point sampling); Data is row-major, so
            // the index is x + y * Width.
            return texture.Data[(int)x + ((int)y * texture.Width)];
        }

        public float dot(Vector3 vector1, Vector3 vector2)
        {
            return Vector3.Dot(vector1,vector2);
        }

        public Vector3 normalize(Vector3 vector)
        {
            return Vector3.Normalize(vector);
        }

        public float saturate(float value)
        {
            return MathHelper.Clamp(value,0,1);
        }
    }
}
