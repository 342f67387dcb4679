/*
 * A UI control that fills its bounds with an optional solid color and an optional texture loaded
 * by name through the content manager. Assigning TextureName loads the texture and calls Adjust,
 * which derives RealSize and CurrentSize from the texture when Width or Height is zero. CustomDraw
 * paints the color first and the texture over it, both with the control's bounds, rotation and
 * origin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.UI;
using Nucleus.Rendering;

namespace Nucleus.UI.Controls
{
    /// <summary>
    /// a background with a customizable color and texture
    /// </summary>
    public class BackgroundControl : UIControl
    {
        /// <summary>
        /// gets or sets the background color
        /// </summary>
        public Color BackgroundColor { get; set; }
        /// <summary>
        /// default constructor
        /// </summary>
        public BackgroundControl()
        {
            // Transparent means no fill: CustomDraw skips the rectangle while the color equals it.
            BackgroundColor = Color.Transparent;
            RealSize = new Vector2(0, 0);
            Scale = Vector2.One;
            Left = 0;
            Top = 0;
            Color = Color.White;
        }
        /// <summary>
        /// optional constructor
        /// </summary>
        /// <param name="fileName">texture file name</param>
        /// <param name="width">width</param>
        /// <param name="height">height</param>
        public BackgroundControl(string fileName, int width, int height)
            : this()
        {
            // Width and Height are set before TextureName so the Adjust call made by the texture
            // load sees the requested size.
            Width = width;
            Height = height;
            TextureName = fileName;
            Color = Color.White;
        }
        /// <summary>
        /// optional constructor
        /// </summary>
        /// <param name="fileName">texture file name</param>
        public BackgroundControl(string fileName)
        {
            // This constructor does not chain to the parameterless one, so BackgroundColor and
            // RealSize are not set here.
            Scale = Vector2.One;
            Left = 0;
            Top = 0;
            TextureName = fileName;
            Color = Color.White;
        }
        string textureName = string.Empty;
        /// <summary>
        /// gets or sets the texture's name
        /// </summary>
        public string TextureName
        {
            get { return textureName; }
            set
            {
                textureName = value;
                // A null or empty name clears the texture without calling Adjust, so sizes taken
                // from the previous texture remain.
                if (!string.IsNullOrEmpty(value))
                {
                    BackgroundTexture = Core.Instance.ContentManager.Load<Texture2D>(value);
                    Adjust();
                }
                else
                    BackgroundTexture = null;
            }
        }
        /// <summary>
        /// called when the texture was loaded
        /// </summary>
        protected virtual void LoadedTexture(object ob, object ob2)
        {
            // ob must be a Texture2D or the cast throws.
            BackgroundTexture = (Texture2D)ob;
            Adjust();
        }
        public virtual void Adjust()
        {
            if (BackgroundTexture != null)
            {
                // With both zero the control takes the texture's pixel size; a 256x128 texture
                // gives RealSize 256,128.
                if (Width == 0 && Height == 0)
                    RealSize = new Vector2(BackgroundTexture.Width, BackgroundTexture.Height);
                // Only Height set: width is the texture width times Scale.Y; a 200x100 texture
                // with Height 50 and Scale.Y 0.5 gives CurrentSize 100,50. The first CurrentSize
                // is replaced at once.
                if (Width == 0 && Height > 0)
                {
                    float height = Height;
                    RealSize = new Vector2(BackgroundTexture.Width, BackgroundTexture.Height);
                    CurrentSize = new Vector2(BackgroundTexture.Width, height);
                    float width = BackgroundTexture.Width * Scale.Y;
                    RealSize = new Vector2(BackgroundTexture.Width, BackgroundTexture.Height);
                    CurrentSize = new Vector2(width, height);
                }
                // Only Width set: height is the texture height times Scale.X; 200x100 with Width
                // 80 and Scale.X 0.4 gives 80,40. With both set, nothing changes.
                if (Height == 0 && Width > 0)
                {
                    float width = Width;
                    RealSize = new Vector2(BackgroundTexture.Width, BackgroundTexture.Height);
                    CurrentSize = new Vector2(width, BackgroundTexture.Height);
                    float height = BackgroundTexture.Height * Scale.X;
                    RealSize = new Vector2(BackgroundTexture.Width, BackgroundTexture.Height);
                    CurrentSize = new Vector2(width, height);
                }
            }
        }

        /// <summary>
        /// gets or sets the background texture
        /// </summary>
        public Texture2D BackgroundTexture { get; set; }
        /// <summary>
        /// loads the background control's content
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
        }
        /// <summary>
        /// draws the background
        /// </summary>
        /// <param name="drawer">IDrawer2D</param>
        public override void CustomDraw(IDrawer2D drawer)
        {
            base.CustomDraw(drawer);
            // Both layers draw only while Visible, the color rectangle first so the texture covers
            // it.
            if (BackgroundColor != Color.Transparent && Visible)
                drawer.DrawRectangle(Bounds, BackgroundColor, Rotation, SpriteOrigin);
            if (BackgroundTexture != null && Visible)
                drawer.Draw(BackgroundTexture, Bounds, null, Color, Rotation, SpriteOrigin, SpriteEffects.None, 0f);
                
        }
        public Color Color { get; set; }
    }
}
