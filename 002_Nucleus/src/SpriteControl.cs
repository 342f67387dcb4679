/*
 * A control that draws a sprite from either a texture or a text string with a font, and keeps a
 * position and a bounding rectangle in step. Setting Font or Text recomputes Bounds from the
 * string size when both are present. Setting a texture, by content path or directly, recomputes
 * Bounds from the texture size at the current position. The Position and Bounds setters each
 * update the other, so moving keeps the size and resizing moves the position, and texture changes
 * raise OnLoadedTexture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    public class SpriteControl : BaseControl , ISprite, I2D
    {

        #region UI


        //ISprite


        public Microsoft.Xna.Framework.Rectangle? Mask
        {
            get;
            set;
        }
        public int Outline
        {
            get;
            set;
        }
        public ICamera2D CustomCamera
        {
            get;
            set;
        }
        public Effect Effect
        {
            get;
            set;
        }
        public bool UseCamera
        {
            get;
            set;
        }
        public BaseAnimationTimeLine Timeline
        {
            get;
            set;
        }
        public Rectangle? SourceRectangle
        {
            get;
            set;
        }

        private object font;
        public object Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;

                // Bounds are recalculated only when text is already set, so text and font can be
                // assigned in either order. Setting the font to null leaves Bounds as they were.
                if (font != null && !string.IsNullOrEmpty(text))
                {
                    if (font is SpriteFont)
                        Bounds = RectangleUtil.GetStringRectangle(text, (SpriteFont)font, position);
                    else if (font is NucleusFont)
                        Bounds = RectangleUtil.GetStringRectangle(text, (NucleusFont)Font, position);
                }
            }
        }

        private string text;
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                // Setting empty or null text keeps the previous Bounds instead of shrinking them.
                if (Font != null && !string.IsNullOrEmpty(text))
                {
                    if (font is SpriteFont)
                        Bounds = RectangleUtil.GetStringRectangle(text, (SpriteFont)Font, position);
                    else if (font is NucleusFont)
                        Bounds = RectangleUtil.GetStringRectangle(text, (NucleusFont)Font, position);

                }
            }
        }



        public float RotationAngle
        {
            get;
            set;
        }
        private Vector2 position; //the reason why this is a var and not the textPosition, is because this allows the coordenate to be set before font assignement
        public new Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
                // Keeps the current width and height and truncates the coordinates, so a position
                // of (10.7, 4.2) gives bounds at (10, 4) while Position still reads (10.7, 4.2).
                bounds = new Rectangle((int)value.X, (int)value.Y, bounds.Width, bounds.Height);
            }
        }

        private Rectangle bounds;
        public Rectangle Bounds
        {
            get
            {
                return bounds;
            }
            set
            {
                bounds = value;
                // Position is reset from the rectangle's integer corner, which drops any
                // fractional part from an earlier Position.
                position = new Vector2(value.X, value.Y);
            }
        }
        

        public Color Color
        {
            get;
            set;
        }
        public int Shadow
        {
            get;
            set;
        }
        public Color ShadowColor
        {
            get;
            set;
        }

        protected string texturePlace;
        public string TexturePlace
        {
            get
            {
                return texturePlace;
            }
            set
            {
                texturePlace = value;
                // Null or empty clears the texture without changing Bounds or raising
                // OnLoadedTexture.
                if (string.IsNullOrEmpty(texturePlace))
                {
                    texture = null;
                }
                else
                {

                    // Loads at once through the engine's content manager, then sizes Bounds to the
                    // texture at the current Position before notifying listeners.
                    texture = Core.Instance.ContentManager.Load<Texture2D>(texturePlace);
                    Bounds = RectangleUtil.GetTextureRectangle(texture, Position);
                    if (onLoadedTexture != null)
                    {
                        onLoadedTexture(texture);
                    }
                }
            }
        }

        #region Texture loading

        /// <summary>
        /// Takes the texture as the first argument and ignores the second; it does the same work as
        /// setting a non-empty TexturePlace.
        /// </summary>
        protected virtual void EndLoadingTexture(object o, object o2)
        {
            Texture2D tex = (Texture2D)o;
            texture = tex;
            Bounds = RectangleUtil.GetTextureRectangle(texture, Position);
            if (onLoadedTexture != null)
            {
                onLoadedTexture(tex);
            }
        }
        #endregion

        public event SetTexture2D OnLoadedTexture
        {
            // The null branch gives the same result as combining, so handlers build up in the
            // order they are added.
            add
            {
                if (onLoadedTexture == null)
                {
                    onLoadedTexture = value;
                }
                else
                {


                    onLoadedTexture += value;
                }


            }
            remove
            {
                if (onLoadedTexture != null)
                {
                    onLoadedTexture -= value;
                }
            }
        }



        public Microsoft.Xna.Framework.Graphics.Texture2D Texture
        {
            get
            {

                return texture;
            }
            set
            {
                texture = value;
                // A null texture leaves Bounds unchanged, but listeners are still notified with
                // null.
                if (texture != null)
                {
                    Bounds = RectangleUtil.GetTextureRectangle(texture, Position);
                }
                if (onLoadedTexture != null)
                {
                    onLoadedTexture(value);
                }
            }
        }
        private SetTexture2D onLoadedTexture;
        private Microsoft.Xna.Framework.Graphics.Texture2D texture;
        
        public Color? BoundsRectangleColor
        {
            get;
            set;
        }
        public SpriteVisibility Visibility
        {
            get;
            set;
        }

        /// <summary>
        /// Replaces Bounds with the rectangle RectangleUtil.Center computes from the current one;
        /// through the Bounds setter this also moves Position.
        /// </summary>
        public void SetRectangleCenter(CenterPosition pos)
        {
            Bounds = RectangleUtil.Center(Bounds, pos);
        }
        public void SetRectangleCenter(CenterPosition pos, float lerp)
        {
            Bounds = RectangleUtil.Center(Bounds, pos, lerp);
        }


        /// <summary>
        /// Defaults to using the camera, no shadow, a black shadow colour and a white tint, and
        /// passes a new Timeline to AddControl.
        /// </summary>
        public SpriteControl()
            : base()
        {
            UseCamera = true;
            this.Shadow = 0;
            this.ShadowColor = Color.Black;
            this.Color = Color.White;
            Timeline = new BaseAnimationTimeLine();
            this.AddControl(Timeline);
        }


        #endregion

        public Vector2 Origin
        {
            get;
            set;
        }
    }



}
