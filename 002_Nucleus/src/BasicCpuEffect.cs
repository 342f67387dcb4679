using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Nucleus
{
    /// <summary>
    /// Basic texture
    /// </summary>
    public class BasicCPUEffect : CPUEffect
    {
        /// <summary>
        /// The projection
        /// </summary>
        public Matrix Projection;
        /// <summary>
        /// The camera
        /// </summary>
        public Matrix View;
        /// <summary>
        /// Camera position
        /// </summary>
        public Vector3 CameraPosition, LightPosition = new Vector3(600, 600, 0);
        /// <summary>
        /// Radius
        /// </summary>
        public float LightRadius = 2000, SpecularIntensity = 2f, SpecularPower = 16;
        /// <summary>
        /// Light color
        /// </summary>
        public Vector3 LightColor = new Vector3(1, 1, 1);
        /// <summary>
        /// Ligth intensity
        /// </summary>
        public float LightIntensity = 1;
        /// <summary>
        /// Texture
        /// </summary>
        public SoftwareTextureColor Texture { get; set; }
        /// <summary>
        /// Basic Vertex Shader
        /// </summary>
        /// <param name="inPosition"></param>
        /// <param name="inTexCoord"></param>
        /// <param name="inNormal"></param>
        /// <returns></returns>
        public override Vector2 VertexShader(Vector3 inPosition, Vector2 inTexCoord, Vector3 inNormal, ISoftwareGraphicsDevice device)
        {
            // Projects through Projection and View with an identity world matrix, so inPosition
            // must already be in world space. The depth of the result is dropped.
            Vector3 Projected = device.Viewport.Project(inPosition, Projection, View, Matrix.Identity);
            return new Vector2(Projected.X, Projected.Y);
        }

        /// <summary>
        /// Point-light diffuse plus Phong specular, scaled by linear falloff. Attenuation is 1 at
        /// the light and reaches 0 at LightRadius. For example, at 1000 units with the default
        /// radius of 2000, attenuation is 0.5.
        /// </summary>
        private Vector3 GetLighting(Vector3 Position3D, Vector3 Normal)
        {
            var lightDir = LightPosition - Position3D;
            // The length is taken before Normalize, because after it the length is 1.
            float attenuation = MathHelper.Clamp(1f - (lightDir.Length() / LightRadius), 0, 1);

            lightDir.Normalize();

            // Normal is used as given, so it should already be unit length for NdotL to stay
            // within 0..1.
            float NdotL = Math.Max(0, Vector3.Dot(Normal, lightDir));
            Vector3 diffuseLight = new Vector3(NdotL) * LightColor;

            var reflect = Vector3.Normalize(Vector3.Reflect(-lightDir, Normal));
            var eye = Vector3.Normalize(CameraPosition - Position3D);
            // With the defaults, a reflection exactly on the eye gives 2 × 1^16 = 2, so specular
            // can push channels above 1.
            float specLight = SpecularIntensity * (float)Math.Pow(MathHelper.Clamp(Vector3.Dot(reflect, eye), 0, 1), SpecularPower);

            var result = attenuation * LightIntensity * (diffuseLight + new Vector3(specLight));

            return result;
        }

        /// <summary>
        /// Basic Pixel Shader
        /// </summary>
        /// <param name="position3D"></param>
        /// <param name="inTexCoord"></param>
        /// <param name="inNormal"></param>
        /// <returns></returns>
        public override Color PixelShader(Vector3 position3D, Vector2 inTexCoord, Vector3 inNormal)
        {
            var light = GetLighting(position3D, inNormal);
            // Because Texture is not sampled, the output is lighting only. The Color constructor
            // clamps each channel to 0..1, and alpha is opaque.
            return new Color(light);
        }

    }
}
