using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Nucleus.Rendering
{
    public class SpritebatchDrawer : IDrawer2D
    {
        #region Properties

        public SpriteBatch SpriteBatch { get; protected set; }
        public SpriteBatch ImediateSpriteBatch { get; protected set; }

        public SpriteSortMode SortMode { get; set; }
        public BlendState BlendState { get; set; }
        public SamplerState SamplerState { get; set; }
        public RasterizerState RasterizerState { get; set; }
        public DepthStencilState DepthStencilState { get; set; }
        public Vector2 Origin
        {
            get
            {
                return Core.Instance.RenderManager2D.Origin;
            }
        }

        protected Effect effect;
        public Effect Effect
        {
            get
            {
                return effect;
            }
            set
            {
                this.effect = value;
            }
        }
        protected Matrix transformMatrix;
        public Matrix TransformMatrix
        {
            get
            {
                return transformMatrix;
            }
            set
            {
                this.transformMatrix = value;
            }
        }
        protected Texture2D blank;
        public Texture2D Blank
        {
            get
            {
                return this.blank;
            }
            set
            {
                this.blank = value;
            }
        }

        protected bool started;
        protected bool immediateStarted;

        /// <summary>
        /// The batch that the draws go to: the immediate one between BeginImmediate and
        /// EndImmediate.
        /// </summary>
        protected SpriteBatch CurrentBatch
        {
            get { return this.immediateStarted ? this.ImediateSpriteBatch : this.SpriteBatch; }
        }

        #endregion
        #region Constructor

        public SpritebatchDrawer()
        {
            this.Blank = new Texture2D(Core.Instance.GraphicsDevice, 1, 1);
            this.Blank.SetData(new Color[] { Color.White });

            this.TransformMatrix = Matrix.Identity;
            this.SortMode = SpriteSortMode.Deferred;
            this.BlendState = BlendState.AlphaBlend;
            this.SamplerState = SamplerState.LinearClamp;
            this.DepthStencilState = DepthStencilState.None;
            this.RasterizerState = RasterizerState.CullCounterClockwise;

            this.SpriteBatch = new SpriteBatch(Core.Instance.GraphicsDevice);
            this.ImediateSpriteBatch = new SpriteBatch(Core.Instance.GraphicsDevice);
        }

        #endregion
        #region Implementation

        public void Dispose()
        {
            if (this.Effect != null && !this.Effect.IsDisposed)
            {
                this.Effect.Dispose();
            }
            if (!this.SpriteBatch.IsDisposed)
            {
                this.SpriteBatch.Dispose();
            }
            if (!this.ImediateSpriteBatch.IsDisposed)
            {
                this.ImediateSpriteBatch.Dispose();
            }
        }

        public void Begin()
        {
            this.started = true;
            SpriteBatch.Begin(SortMode, BlendState, SamplerState, DepthStencilState, RasterizerState, Effect, TransformMatrix);
        }

        public void End()
        {
            this.started = false;
            this.SpriteBatch.End();
        }

        public void BeginImmediate()
        {
            this.immediateStarted = true;
            this.ImediateSpriteBatch.Begin(SpriteSortMode.Immediate, this.BlendState, this.SamplerState, this.DepthStencilState, this.RasterizerState, this.Effect, this.TransformMatrix);
        }

        public void EndImmediate()
        {
            this.immediateStarted = false;
            this.ImediateSpriteBatch.End();
        }

        #region Texture-Draw

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.CurrentBatch.Draw(texture, RectangleUtil.Add(destinationRectangle, RectangleUtil.FromVector2(Origin, 0, 0)), color);

        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.CurrentBatch.Draw(texture, position + Origin, color);

        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.CurrentBatch.Draw(texture, RectangleUtil.Add(destinationRectangle, RectangleUtil.FromVector2(Origin, 0, 0)), sourceRectangle, color);

        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.CurrentBatch.Draw(texture, position + Origin, sourceRectangle, color);

        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.CurrentBatch.Draw(texture, RectangleUtil.Add(destinationRectangle, RectangleUtil.FromVector2(Origin, 0, 0)), sourceRectangle, color, rotation, origin, effects, layerDepth);

        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.CurrentBatch.Draw(texture, position + Origin, sourceRectangle, color, rotation, origin, scale, effects, layerDepth);

        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.CurrentBatch.Draw(texture, position + Origin, sourceRectangle, color, rotation, origin, scale, effects, layerDepth);

        }

        #endregion
        #region String-Draw

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.CurrentBatch.DrawString(spriteFont, text, position + Origin, color);

        }

        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.CurrentBatch.DrawString(spriteFont, text, position + Origin, color);

        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.CurrentBatch.DrawString(spriteFont, text, position + Origin, color, rotation, origin, scale, effects, layerDepth);

        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.CurrentBatch.DrawString(spriteFont, text, position + Origin, color, rotation, origin, scale, effects, layerDepth);

        }

        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.CurrentBatch.DrawString(spriteFont, text, position + Origin, color, rotation, origin, scale, effects, layerDepth);

        }

        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.CurrentBatch.DrawString(spriteFont, text, position + Origin, color, rotation, origin, scale, effects, layerDepth);

        }

        #endregion
        #region Rectangle-Draw

        public void DrawRectangle(Rectangle rectangle, Color color)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.Draw(this.Blank, RectangleUtil.Add(rectangle, RectangleUtil.FromVector2(Origin, 0, 0)), color);
        }

        public void DrawRectangle(Rectangle rectangle, Color color, float rotation)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.Draw(this.Blank, RectangleUtil.Add(rectangle, RectangleUtil.FromVector2(Origin, 0, 0)), null, color, rotation, Vector2.Zero, SpriteEffects.None, 0.0f);
        }

        public void DrawRectangle(Rectangle rectangle, Color color, float rotation, Vector2 origin)
        {
#if DEBUG
            if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
            this.Draw(this.Blank, RectangleUtil.Add(rectangle, RectangleUtil.FromVector2(Origin, 0, 0)), null, color, rotation, origin, SpriteEffects.None, 0.0f);
        }

        #endregion
        #region Line-Draw

        public void DrawLine(Vector2 start, Vector2 end, Color color)
        {
            this.DrawLine(start, end, color, 1);
        }

        public void DrawLine(Vector2 start, Vector2 end, Color color, int thickness)
        {
            this.DrawLine(start, end, color, thickness, 0);
        }

        public void DrawLine(Vector2 start, Vector2 end, Color color, int thickness, int sizeAdd)
        {
            float xDif = end.X - start.X;
            float yDif = end.Y - start.Y;
            float width = (MathUtil.Hypotenuse(xDif, yDif) + sizeAdd);
            Vector2 distance = new Vector2(xDif, yDif);
            if (distance != Vector2.Zero) distance.Normalize();
            Rectangle rect = new Rectangle((int)start.X, (int)start.Y, (int)width, thickness);
            float rotation = (float)Math.Atan2(distance.Y, distance.X);
            this.DrawRectangle(rect, color, rotation);
        }

        #endregion
        #region NucleusFont

        public void DrawString(NucleusFont font, string text, Vector2 position, Color color)
        {
            this.DrawString(font, StringDrawOptions.Default, text, position, color);
        }

        public void DrawString(NucleusFont font, StringDrawOptions options, string text, Vector2 position, Color color)
        {
            float xOffset = position.X;
            float lineY = (font.LineHeight * options.LineSpacingFactor);
            int spacing = 2;
            float newLineHeight = font.LineHeight * options.LineSpacingFactor;
            float yOffset = 0f;

            for (int i = 0; i < text.Length; i++)
            {
                char character = text[i];

                if (font.Characters.ContainsKey(character))
                {
                    NucleusFontChar chara = font.Characters[character];

                    Vector2 originalPosition = new Vector2(xOffset, yOffset + position.Y + chara.OffsetY - (chara.SourceRect.Height - lineY));

#if DEBUG
                    if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                    this.Draw(font.Texture, originalPosition, chara.SourceRect, color);

                    xOffset += chara.SourceRect.Width + spacing;
                }
                else if (character == ' ')
                {
                    xOffset += font.FontInfo.SpaceWidth;
                }
                else if (character == '\n')
                {
                    yOffset += newLineHeight;
                    xOffset = position.X; ;
                }
            }
        }

        public void DrawString(NucleusFont font, string text, Vector2 position, Color color, int shadow, Color shadowColor, int outline)
        {
            this.DrawString(font, StringDrawOptions.Default, text, position, color, shadow, shadowColor, outline);
        }

        public void DrawString(NucleusFont font, StringDrawOptions options, string text, Vector2 position, Color color, int shadow, Color shadowColor, int outline)
        {
            float xOffset = position.X;
            float lineY = (font.LineHeight * options.LineSpacingFactor);
            int spacing = 2;
            float newLineHeight = font.LineHeight * options.LineSpacingFactor;
            float yOffset = 0f;

            for (int i = 0; i < text.Length; i++)
            {
                char character = text[i];

                if (font.Characters.ContainsKey(character))
                {
                    NucleusFontChar chara = font.Characters[character];

                    Vector2 originalPosition = new Vector2(xOffset, yOffset + position.Y + chara.OffsetY - (chara.SourceRect.Height - lineY));

                    if (shadow != 0)
                    {
#if DEBUG
                        if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                        this.Draw(font.Texture, originalPosition + new Vector2(shadow), chara.SourceRect, shadowColor); //Shadow
                    }

                    if (outline != 0)
                    {
#if DEBUG
                        if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                        this.Draw(font.Texture, originalPosition + new Vector2(outline, 0), chara.SourceRect, Color.Black); //Outline
#if DEBUG
                        if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                        this.Draw(font.Texture, originalPosition - new Vector2(outline, 0), chara.SourceRect, Color.Black);
#if DEBUG
                        if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                        this.Draw(font.Texture, originalPosition + new Vector2(0, outline), chara.SourceRect, Color.Black);
#if DEBUG
                        if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                        this.Draw(font.Texture, originalPosition - new Vector2(0, outline), chara.SourceRect, Color.Black);
                    }

#if DEBUG
                    if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                    this.Draw(font.Texture, originalPosition, chara.SourceRect, color);

                    xOffset += chara.SourceRect.Width + spacing;
                }
                else if (character == ' ')
                {
                    xOffset += font.FontInfo.SpaceWidth;
                }
                else if (character == '\n')
                {
                    yOffset += newLineHeight;
                    xOffset = position.X;
                }
            }
        }

        public void DrawString(NucleusFont font, string text, Vector2 position, Color color, int shadow, Color shadowColor, int outline, float rotation, Vector2 origin, Vector2 scale)
        {
            this.DrawString(font, StringDrawOptions.Default, text, position, color, shadow, shadowColor, outline, rotation, origin, scale);
        }

        public void DrawString(NucleusFont font, StringDrawOptions options, string text, Vector2 position, Color color, int shadow, Color shadowColor, int outline, float rotation, Vector2 origin, Vector2 scale)
        {
            float xOffset = position.X;
            float lineY = (font.LineHeight * options.LineSpacingFactor);
            int spacing = 2;
            float newLineHeight = font.LineHeight * options.LineSpacingFactor;
            float yOffset = 0f;

            for (int i = 0; i < text.Length; i++)
            {
                char character = text[i];

                if (font.Characters.ContainsKey(character))
                {
                    NucleusFontChar chara = font.Characters[character];

                    Vector2 originalPosition = new Vector2(xOffset, yOffset + position.Y + chara.OffsetY - (chara.SourceRect.Height - lineY));

                    if (shadow != 0)
                    {
#if DEBUG
                        if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                        this.Draw(font.Texture, originalPosition + new Vector2(shadow), chara.SourceRect, shadowColor, rotation, origin, scale, SpriteEffects.None, 0.0f); //Shadow
                    }

                    if (outline != 0)
                    {
#if DEBUG
                        if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                        this.Draw(font.Texture, originalPosition + new Vector2(outline, 0), chara.SourceRect, shadowColor, rotation, origin, scale, SpriteEffects.None, 0.0f); //Outline
#if DEBUG
                        if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                        this.Draw(font.Texture, originalPosition - new Vector2(outline, 0), chara.SourceRect, shadowColor, rotation, origin, scale, SpriteEffects.None, 0.0f);
#if DEBUG
                        if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                        this.Draw(font.Texture, originalPosition + new Vector2(0, outline), chara.SourceRect, shadowColor, rotation, origin, scale, SpriteEffects.None, 0.0f);
#if DEBUG
                        if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                        this.Draw(font.Texture, originalPosition - new Vector2(0, outline), chara.SourceRect, shadowColor, rotation, origin, scale, SpriteEffects.None, 0.0f);
                    }

#if DEBUG
                    if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                    this.Draw(font.Texture, originalPosition, chara.SourceRect, color, rotation, origin, scale, SpriteEffects.None, 0.0f);

                    xOffset += (chara.SourceRect.Width + spacing);
                }
                else if (character == ' ')
                {
                    xOffset += font.FontInfo.SpaceWidth;
                }
                else if (character == '\n')
                {
                    yOffset += newLineHeight;
                    xOffset = position.X;
                }
            }
        }

        public void DrawString(NucleusFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale)
        {
            this.DrawString(font, StringDrawOptions.Default, text, position, color, rotation, origin, scale);
        }

        public void DrawString(NucleusFont font, StringDrawOptions options, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale)
        {
            float xOffset = position.X;
            float lineY = (font.LineHeight * options.LineSpacingFactor);
            int spacing = 2;
            float newLineHeight = font.LineHeight * options.LineSpacingFactor;
            float yOffset = 0f;

            for (int i = 0; i < text.Length; i++)
            {
                char character = text[i];

                if (font.Characters.ContainsKey(character))
                {
                    NucleusFontChar chara = font.Characters[character];

                    Vector2 originalPosition = new Vector2(xOffset, yOffset + position.Y + chara.OffsetY - (chara.SourceRect.Height - lineY) * scale);

#if DEBUG
                    if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                    this.Draw(font.Texture, originalPosition, chara.SourceRect, color, rotation, origin, scale, SpriteEffects.None, 0.0f);

                    xOffset += (chara.SourceRect.Width + spacing) * scale;
                }
                else if (character == ' ')
                {
                    xOffset += font.FontInfo.SpaceWidth * scale;
                }
                else if (character == '\n')
                {
                    yOffset += newLineHeight;
                    xOffset = position.X;
                }
            }
        }

        public void DrawString(NucleusFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale)
        {
            this.DrawString(font, StringDrawOptions.Default, text, position, color, rotation, origin, scale);
        }

        public void DrawString(NucleusFont font, StringDrawOptions options, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale)
        {
            float xOffset = position.X;
            float lineY = (font.LineHeight * options.LineSpacingFactor);
            int spacing = 2;
            float newLineHeight = font.LineHeight * options.LineSpacingFactor;
            float yOffset = 0f;

            for (int i = 0; i < text.Length; i++)
            {
                char character = text[i];

                if (font.Characters.ContainsKey(character))
                {
                    NucleusFontChar chara = font.Characters[character];

                    Vector2 originalPosition = new Vector2(xOffset, yOffset + position.Y + chara.OffsetY - (chara.SourceRect.Height - lineY) * scale.Y);

#if DEBUG
                    if (!this.started && !this.immediateStarted) throw new InvalidOperationException("Begin has not been called!");
#endif
                    this.Draw(font.Texture, originalPosition, chara.SourceRect, color, rotation, origin, scale, SpriteEffects.None, 0.0f);

                    xOffset += (chara.SourceRect.Width + spacing) * scale.X;
                }
                else if (character == ' ')
                {
                    xOffset += font.FontInfo.SpaceWidth * scale.X;
                }
                else if (character == '\n')
                {
                    yOffset += newLineHeight;
                    xOffset = position.X;
                }
            }
        }

        #endregion
        #endregion
    }
}
