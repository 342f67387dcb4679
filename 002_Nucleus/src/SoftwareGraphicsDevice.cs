using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// Software rasterizer that draws shaded triangles into a color and depth buffer.
    /// </summary>
    /// <remarks>
    /// This triangle drawing functions used here is heavily
    /// based on http://devmag.org.za/2013/03/16/simple-software-renderer/
    /// </remarks>
    public class SoftwareGraphicsDevice : ISoftwareGraphicsDevice
    {
        protected int internalWidth;
        protected int internalHeight;

        /// <summary>
        /// Software backbuffer, or colors. Very small resolution!
        /// </summary>
        public SoftwareTextureColor Backbuffer { get; protected set; }
        /// <summary>
        /// Software depeth buffer. Equal size to the backbuffer.
        /// </summary>
        public SoftwareTextureSingle DepthBuffer { get; protected set; }

        /// <summary>
        /// Gets the internal resolution viewport.
        /// </summary>
        public Viewport Viewport { get; protected set; }
        /// <summary>
        /// Gets the current shader.
        /// </summary>
        public ISoftwareEffect CurrentEffect { get; protected set; }

        /// <summary>
        /// Inits this graphics device.
        /// </summary>
        public SoftwareGraphicsDevice()
        {
            var device = Core.Instance.GraphicsDevice;

            // The default constructor uses the current hardware viewport size as the internal
            // resolution.
            this.internalWidth = device.Viewport.Width;
            this.internalHeight = device.Viewport.Height;

            this.Viewport = new Viewport(0, 0, internalWidth, internalHeight);
            this.Backbuffer = new SoftwareTextureColor(internalWidth, internalHeight);
            this.DepthBuffer = new SoftwareTextureSingle(internalWidth, internalHeight);
        }

        /// <summary>
        /// Inits this graphics device.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public SoftwareGraphicsDevice(int width, int height)
        {
            this.internalWidth = width;
            this.internalHeight = height;

            this.Viewport = new Viewport(0, 0, internalWidth, internalHeight);
            this.Backbuffer = new SoftwareTextureColor(internalWidth, internalHeight);
            this.DepthBuffer = new SoftwareTextureSingle(internalWidth, internalHeight);
        }

        /// <summary>
        /// Applies the given render pass.
        /// </summary>
        /// <param name="effect">Effect to use.</param>
        public void ApplyEffect(ISoftwareEffect effect)
        {
            this.CurrentEffect = effect;
        }

        /// <summary>
        /// Sets a new internal resolution.
        /// </summary>
        public void SetInternalResolution(int width, int height)
        {
            // Both buffers are replaced, so any reference held to the old Data arrays no longer
            // reaches the drawn image.
            this.internalWidth = width;
            this.internalHeight = height;
            this.Viewport = new Viewport(0, 0, internalWidth, internalHeight);

            Backbuffer.Dispose();
            DepthBuffer.Dispose();

            Backbuffer = new SoftwareTextureColor(internalWidth, internalHeight);
            DepthBuffer = new SoftwareTextureSingle(internalWidth, internalHeight);

            // The new buffers are cleared at once so colour and depth start in a known state.
            this.Clear(Color.Black);
        }

        /// <summary>
        /// Clears the internal render target.
        /// </summary>
        public void Clear(Color color)
        {
            var colors = Backbuffer.Data;
            var depths = DepthBuffer.Data;

            for (var i = 0; i < Backbuffer.Width; i++)
            {
                for (var j = 0; j < Backbuffer.Height; j++)
                {
                    // Colour and depth share one row-major index, which relies on both buffers
                    // having the backbuffer's size.
                    var index = i + j * Backbuffer.Width;
                    colors[index] = color;
                    // Depth is reset to float.MaxValue so the first triangle drawn at any pixel
                    // always passes the depth test.
                    depths[index] = float.MaxValue;
                }
            }
        }

        /// <summary>
        /// Draws the given triangle.
        /// </summary>
        /// <param name="point0">Point 0.</param>
        /// <param name="point1">Point 1.</param>
        /// <param name="point2">Point 2.</param>
        /// <param name="eyePosition">Eye position.</param>
        public void DrawTriangle(Vector3 point0, Vector3 point1, Vector3 point2, Vector2 texCoord0, Vector2 texCoord1, Vector2 texCoord2, Vector3 normal, Vector3 eyePosition)
        {
            // Drawing needs an effect set through ApplyEffect, since both vertex and pixel shading
            // go through it.
            if (this.CurrentEffect == null)
                throw new ArgumentNullException("No effect present on GraphicsDevice!");

            // Only the screen positions from the vertex shader decide coverage; world positions
            // are kept for interpolation and depth.
            var point0_screen = CurrentEffect.VertexShader(point0, texCoord0, normal, this);
            var point1_screen = CurrentEffect.VertexShader(point1, texCoord1, normal, this);
            var point2_screen = CurrentEffect.VertexShader(point2, texCoord2, normal, this);

            BoundingBox bounds = BoundingBoxUtil.CreateFromPoints(point0_screen, point1_screen, point2_screen);

            // Scanline rasterisation to render the triangle
            var minX = Math.Max(0, (int)(bounds.Min.X - 2));
            // The bounding box is padded by two pixels and clamped to the viewport, so coverage
            // outside the screen is never written.
            var maxX = Math.Min(Viewport.Width, (int)(bounds.Max.X + 2));
            var minY = Math.Max(0, (int)(bounds.Min.Y - 2));
            var maxY = Math.Min(Viewport.Height, (int)(bounds.Max.Y + 2));

            var depths = DepthBuffer.Data;
            var colors = Backbuffer.Data;

            // Loop through rasterisation coordinates
            for (var x = minX; x < maxX; x++)
            {
                for (var y = minY; y < maxY; y++)
                {
                    // Find baycentric coordinates
                    Vector2 point = new Vector2((float)x, (float)y);
                    if (Vector2Util.PointInTriangle(point, point0_screen, point1_screen, point2_screen))
                    {
                        // Use these to interpolate between the depth of the triangle points
                        int index = (x) + (y) * Backbuffer.Width;
                        float d2 = depths[index];
                        Vector2 baryCoords = Vector2Util.GetBarycentricCoordinates(point, point0_screen, point1_screen, point2_screen);
                        // Barycentric weights from screen space are applied to the world positions
                        // and texture coordinates; this interpolates linearly in screen space.
                        Vector3 pixelPoint = Vector3.Barycentric(point0, point1, point2, baryCoords.X, baryCoords.Y);
                        Vector2 pixelTexCoord = Vector2.Barycentric(texCoord0, texCoord1, texCoord2, baryCoords.X, baryCoords.Y);
                        // Depth is the straight-line distance from the eye to the interpolated
                        // point, not a projected z value; smaller wins.
                        var distance = Vector3.Distance(eyePosition, pixelPoint);
                        if (distance < d2)
                        {
                            // Store depth
                            depths[index] = distance;

                            // Shade the pixel
                            colors[index] = CurrentEffect.PixelShader(pixelPoint, new Vector2(distance / 2000f, 0), normal);
                        }
                    }
                }
            }
        }
    }
}
