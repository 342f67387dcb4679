/*
 * Declares the 2D drawing contract: a disposable drawer that exposes two SpriteBatch instances, a
 * set of render settings, two begin/end pairs and overloads for textures, strings, rectangles and
 * lines. The texture and SpriteFont overloads take the same parameter lists as XNA's
 * SpriteBatch.Draw and SpriteBatch.DrawString. The NucleusFont overloads add StringDrawOptions,
 * shadow and outline parameters.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
    /// <summary>
    /// Draws 2D textures, rectangles, lines and text (SpriteFont and NucleusFont). SpritebatchDrawer
    /// is the drawer the engine's render manager hands out.
    /// </summary>
    public interface IDrawer2D : IDisposable
    {
        SpriteBatch SpriteBatch { get; }
        /// <summary>
        /// A second batch, separate from SpriteBatch; the interface pairs it by name only with
        /// BeginImmediate and EndImmediate.
        /// </summary>
        SpriteBatch ImediateSpriteBatch { get; }
        /// <summary>
        /// SortMode through DepthStencilState, Effect and TransformMatrix have the types of the
        /// parameters of XNA's SpriteBatch.Begin, and all are settable.
        /// </summary>
        SpriteSortMode SortMode { get; set; }
        BlendState BlendState { get; set; }
        SamplerState SamplerState { get; set; }
        RasterizerState RasterizerState { get; set; }
        DepthStencilState DepthStencilState { get; set; }
        /// <summary>
        /// Get-only, unlike the settings above it.
        /// </summary>
        Vector2 Origin { get; }
        Effect Effect { get; set; }
        Matrix TransformMatrix { get; set; }
        /// <summary>
        /// Settable texture; the rectangle and line methods below take no texture argument of their
        /// own.
        /// </summary>
        Texture2D Blank { get; set; }

        /// <summary>
        /// Begin goes with End and BeginImmediate goes with EndImmediate.
        /// </summary>
        void Begin();
        void End();
        void BeginImmediate();
        void EndImmediate();
        /// <summary>
        /// Each Draw overload places the texture either by a destination Rectangle or by a Vector2
        /// position; in XNA, a null sourceRectangle draws the whole texture.
        /// </summary>
        void Draw(Texture2D texture, Rectangle destinationRectangle, Color color);
        void Draw(Texture2D texture, Vector2 position, Color color);
        void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color);
        void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color);
        void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth);
        /// <summary>
        /// This overload takes a uniform float scale; the next takes a Vector2 scale with separate
        /// x and y factors.
        /// </summary>
        void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth);
        void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth);
        /// <summary>
        /// Each SpriteFont overload comes in a string form and a StringBuilder form.
        /// </summary>
        void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color);
        void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color);
        void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth);
        void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth);
        void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth);
        void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth);
        /// <summary>
        /// Rotation and origin are optional, added in turn by the next two overloads.
        /// </summary>
        void DrawRectangle(Rectangle rectangle, Color color);
        void DrawRectangle(Rectangle rectangle, Color color, float rotation);
        void DrawRectangle(Rectangle rectangle, Color color, float rotation, Vector2 origin);
        /// <summary>
        /// Thickness is an int; the third overload also takes sizeAdd.
        /// </summary>
        void DrawLine(Vector2 start, Vector2 end, Color color);
        void DrawLine(Vector2 start, Vector2 end, Color color, int thickness);
        void DrawLine(Vector2 start, Vector2 end, Color color, int thickness, int sizeAdd);
        /// <summary>
        /// The NucleusFont overloads come in pairs, one without and one with a StringDrawOptions
        /// argument.
        /// </summary>
        void DrawString(NucleusFont font, string text, Vector2 position, Color color);
        void DrawString(NucleusFont font, StringDrawOptions options, string text, Vector2 position, Color color);
        /// <summary>
        /// Shadow and outline are ints, and the shadow gets its own color.
        /// </summary>
        void DrawString(NucleusFont font, string text, Vector2 position, Color color, int shadow, Color shadowColor, int outline);
        void DrawString(NucleusFont font, StringDrawOptions options, string text, Vector2 position, Color color, int shadow, Color shadowColor, int outline);
        void DrawString(NucleusFont font, string text, Vector2 position, Color color, int shadow, Color shadowColor, int outline, float rotation, Vector2 origin, Vector2 scale);
        void DrawString(NucleusFont font, StringDrawOptions options, string text, Vector2 position, Color color, int shadow, Color shadowColor, int outline, float rotation, Vector2 origin, Vector2 scale);
        /// <summary>
        /// These forms drop the shadow and outline arguments and take rotation, origin and either a
        /// float or a Vector2 scale.
        /// </summary>
        void DrawString(NucleusFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale);
        void DrawString(NucleusFont font, StringDrawOptions options, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale);
        void DrawString(NucleusFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale);
        void DrawString(NucleusFont font, StringDrawOptions options, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale);
    }
}
