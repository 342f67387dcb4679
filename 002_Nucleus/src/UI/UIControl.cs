/*
 * Base for 2D UI controls: keeps position, size, scale and rotation relative to a parent control,
 * turns them into screen bounds, and tracks press state through a UICollisionZone2D whose
 * callbacks it subscribes on construction. Positions are stored unscaled in origin and multiplied
 * by the static GlobalScale when read, except on an axis anchored through Right or Bottom at the
 * root, where the stored value is already in pixels. Size is RealSize times Scale, and Update
 * copies Bounds into the collision zone each frame. Every new control loads the shared font set by
 * SetStaticFontPlace.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nucleus.Rendering;

namespace Nucleus.UI
{
    public abstract class UIControl : BaseControl, IUIControl, ICustomDrawingSprite, I2D
    {
        public static string FontPlace { get; private set; }
        /// <summary>
        /// Shared by every control; changing it rescales positions and sizes of all controls on
        /// their next read.
        /// </summary>
        public static Vector2 GlobalScale = Vector2.One * 2;
        private static bool fontIsNucleus = false;
        /// <summary>
        /// The type argument picks which loader the constructor uses: SpriteFont loads a
        /// SpriteFont, anything else a NucleusFont. Must be called before controls are built,
        /// since the font is loaded in the constructor.
        /// </summary>
        public static void SetStaticFontPlace<T>(string fontPlace)
        {
            var t = typeof(T);
            if (t == typeof(SpriteFont)) fontIsNucleus = false;
            else fontIsNucleus = true;
            FontPlace = fontPlace;
        }
        /// <summary>
        /// Holds a NucleusFont or a SpriteFont depending on SetStaticFontPlace, and stays null
        /// while no font place is set.
        /// </summary>
        public object Font;
        public Rectangle? Mask { get; set; }
        protected RasterizerState rasterizer;
        protected RasterizerState originalRasterizer;
        protected Rectangle originalScissorRect;
        /// <summary>
        /// The collision rectangle starts empty and is filled on the first Update; Width and Height
        /// of 0 leave RealSize at zero and Scale at one.
        /// </summary>
        public UIControl()
        {
            Collision = new UICollisionZone2D(this, Rectangle.Empty);
            Collision.OnPress += __Collision_OnPress;
            Collision.OnRelease += __Collision_OnRelease;
            Collision.OnOutsideDown += __Collision_OnOutsideDown;

            Scale = Vector2.One;
            Height = 0;
            Width = 0;
            ID = System.Guid.NewGuid().ToString();
            if (!string.IsNullOrEmpty(FontPlace))
            {
                if (fontIsNucleus)
                    Font = Core.Instance.ContentManager.Load<NucleusFont>(FontPlace);
                else Font = Core.Instance.ContentManager.Load<SpriteFont>(FontPlace);
            }
        }

        public virtual void __Collision_OnOutsideDown(UICollisionZone2D zone)
        {
        }
        public void UpdateCollisionBounds()
        {
        }
        public virtual void __Collision_OnRelease(UICollisionZone2D zone, bool inside)
        {
            PreviousState = CurrentState;
            CurrentState = ButtonState.Released;
        }

        public virtual void __Collision_OnPress(UICollisionZone2D zone)
        {
            PreviousState = CurrentState;
            CurrentState = ButtonState.Pressed;
            flagPress = true;
        }
        public bool IsPress
        {
            get
            {
                return CurrentState == ButtonState.Pressed;
            }
        }
        /// <summary>
        /// Walks up to the nearest ScrollContainerControl ancestor only: if it has a Mask, the
        /// control counts as visible when its Bounds intersect that mask, otherwise it is visible;
        /// with no such ancestor it is visible as well.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                IControl parent = ParentControl;
                while (parent != null)
                {
                    if (parent is Controls.ScrollContainerControl)
                    {
                        var uiControl = parent as Controls.ScrollContainerControl;
                        Rectangle? rect = uiControl.Mask;
                        if (rect != null)
                        {
                            return Bounds.Intersects((Rectangle)rect);
                        }
                        else
                        {
                            return true;
                        }
                    }
                    parent = parent.ParentControl;
                }
                return true;
            }
        }
        private bool flagPress = false;
        /// <summary>
        /// One-shot read: the first read after a press clears flagPress and reports whether the
        /// control is still pressed, and later reads return false until the next press.
        /// </summary>
        public bool IsPressed
        {
            get
            {
                if (flagPress)
                {
                    flagPress = false;
                    return CurrentState == ButtonState.Pressed;
                }
                return false;
            }
        }
        public float Left
        {
            get
            {
                return origin.X;
            }
            set
            {
                // Truncated toward zero, so Left = 3.7 stores 3.
                origin.X = (int)(value);
                UpdateCollisionBounds();
            }
        }

        public float Top
        {
            get
            {
                return origin.Y;
            }
            set
            {
                origin.Y = (int)(value);
                UpdateCollisionBounds();
            }
        }
        /// <summary>
        /// Reported from the stored origin against the parent's current height, or the viewport
        /// height at the root: parent height 100, top 20 and height 30 give 50.
        /// </summary>
        public float Bottom
        {
            get
            {
                float height = 0;
                if (ParentControl is UIControl)
                {
                    UIControl parent = (UIControl)ParentControl;
                    height = parent.CurrentSize.Y;

                }
                else
                {
                    height = Core.Instance.GraphicsDevice.Viewport.Height;
                }
                return height - (origin.Y + CurrentSize.Y);
            }
            // Under a UIControl parent the value is stored unscaled and the axis is not anchored;
            // at the root it is turned into a pixel position and fixedOriginBottom is set so
            // Origin does not scale Y again: viewport 480, InverseCustomResolutionFactor.Y 1,
            // Height 20, value 10 and GlobalScale 2 give 480 - 40 - 20 = 420.
            set
            {
                float height = 0;
                if (ParentControl is UIControl)
                {
                    UIControl parent = (UIControl)ParentControl;
                    height = parent.CurrentSize.Y;
                    origin.Y = (int)(height - this.Height - value);
                    fixedOriginBottom = false;
                }
                else
                {
                    var m = Core.Instance.RenderManager2D;
                    var o = m.Origin;
                    var res = m.InverseCustomResolutionFactor;
                    height = Core.Instance.GraphicsDevice.Viewport.Height * res.Y;
                    origin.Y = (int)(height - (this.Height * GlobalScale.Y) - (value * GlobalScale.Y));
                    fixedOriginBottom = true;
                }

                this.UpdateCollisionBounds();
            }
        }
        public float Right
        {
            get
            {
                float width = 0;
                if (ParentControl is UIControl)
                {
                    UIControl parent = (UIControl)ParentControl;
                    width = parent.CurrentSize.X;

                }
                else
                {
                    width = Core.Instance.GraphicsDevice.Viewport.Width;
                }
                return width - (origin.X + CurrentSize.X);
            }
            set
            {
                float width = 0;
                if (ParentControl is UIControl)
                {
                    UIControl parent = (UIControl)ParentControl;
                    width = parent.CurrentSize.X;
                    origin.X = (int)(width - this.Width - value);
                    fixedOriginRight = false;
                }
                else
                {
                    var m = Core.Instance.RenderManager2D;
                    var o = m.Origin;
                    var res = m.InverseCustomResolutionFactor;
                    width = Core.Instance.GraphicsDevice.Viewport.Width * res.X;
                    // At the root the render manager's Origin.X is also subtracted: width 800,
                    // Width 40, value 10, GlobalScale 2 and Origin.X 0 give 800 - 80 - 20 = 700.
                    origin.X = (int)(width - (this.Width * GlobalScale.X) - (value * GlobalScale.X)) - o.X;
                    fixedOriginRight = true;
                }

                this.UpdateCollisionBounds();
            }
        }
        /// <summary>
        /// Origin is already scaled, the size is scaled by GlobalScale here, and the whole
        /// rectangle is then multiplied by CustomResolutionFactor: Origin (20,10) and size 42 by 42
        /// give (20, 10, 84, 84) before that factor.
        /// </summary>
        public virtual Rectangle Bounds
        {
            get
            {
                var toReturn = new Rectangle((int)Origin.X, (int)Origin.Y, (int)(CurrentSize.X * GlobalScale.X), (int)(CurrentSize.Y * GlobalScale.Y));
                var manager = Core.Instance.RenderManager2D;
                var custom = manager.CustomResolutionFactor;
                toReturn = RectangleUtil.Multiply(toReturn, custom);
                return toReturn;
            }
            set
            {
                // The setter stores width, height and position as given, without dividing by
                // GlobalScale; setting Width and Height this way resets Scale to one.
                Width = value.Width;
                Height = value.Height;
                Origin = new Vector2(value.X, value.Y);
            }
        }
        private bool fixedOriginRight = false;
        private bool fixedOriginBottom = false;
        /// <summary>
        /// Adds the parent's absolute Origin to this control's offset: parent (10,10) and origin
        /// (5,5) with GlobalScale 2 give (20,20); an anchored axis is added unscaled. The setter
        /// stores the raw value and leaves the anchor flags as they are.
        /// </summary>
        public virtual Vector2 Origin
        {
            get
            {
                Vector2 parent = Vector2.Zero;
                if (ParentControl is I2D)
                {
                    I2D p = (I2D)ParentControl;
                    parent = p.Origin;
                }
                if (fixedOriginBottom || fixedOriginRight)
                {
                    var newor = origin;
                    if (!fixedOriginRight) newor.X = origin.X * GlobalScale.X;
                    if (!fixedOriginBottom) newor.Y = origin.Y * GlobalScale.Y;
                    return parent + (newor);
                }
                else return parent + (GlobalScale * origin);
            }
            set
            {
                origin = value;
                UpdateCollisionBounds();
            }
        }
        protected Vector2 origin;
        protected Vector2 realSize;
        public Vector2 RealSize
        {
            get
            {
                return realSize;
            }
            set
            {
                realSize = value;
                UpdateCollisionBounds();
            }
        }
        /// <summary>
        /// Writing a size converts it into Scale against RealSize: RealSize (42,42) set to (84,21)
        /// gives Scale (2, 0.5); an axis with a non-positive value or a zero RealSize keeps its old
        /// scale.
        /// </summary>
        public Vector2 CurrentSize
        {
            get
            {

                Vector2 size = RealSize;
                return size * Scale;
            }
            set
            {
                float sx = Scale.X;
                if (value.X > 0 && RealSize.X > 0) sx = value.X / RealSize.X;
                float sy = Scale.Y;
                if(value.Y>0 && RealSize.Y>0) sy = value.Y / RealSize.Y;
                Scale = new Vector2(sx, sy);
                UpdateCollisionBounds();
            }
        }
        private float rotation = 0;
        public ButtonState CurrentState { get; set; }
        public ButtonState PreviousState { get; set; }
        public UICollisionZone2D Collision { get; set; }
        public Vector2 SpriteOrigin { get; set; }
        /// <summary>
        /// Reads add the rotations of all UIControl ancestors; the setter stores only this
        /// control's own rotation.
        /// </summary>
        public float Rotation
        {
            get
            {
                float parent = 0;
                if (ParentControl is UIControl)
                {
                    UIControl p = (UIControl)ParentControl;
                    parent = p.Rotation;
                }
                return rotation + parent;
            }
            set
            {
                rotation = value;
            }
        }
        private Vector2 scale = Vector2.One;
        public Vector2 Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
                UpdateCollisionBounds();
            }
        }
        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Update()
        {
            base.Update();
            // Bounds is copied into the collision zone every frame after base.Update, so the zone
            // follows moves and resizes made since the last Update.
            Collision.Bounds = this.Bounds;
            UpdateCollisionBounds();
            Collision.Update(Origin);
        }
        public float Height
        {
            get
            {
                return CurrentSize.Y;
            }
            set
            {
                // Setting RealSize first makes the CurrentSize step divide by the same value, so a
                // positive height resets Scale.Y to one: with Scale.Y 2, Height = 50 leaves Height
                // reading 50.
                RealSize = new Vector2(RealSize.X, value);
                CurrentSize = new Vector2(CurrentSize.X, value);
            }
        }
        public float Width
        {
            get
            {
                return CurrentSize.X;
            }
            set
            {
                RealSize = new Vector2(value, RealSize.Y);
                CurrentSize = new Vector2(value, CurrentSize.Y);
            }
        }

        public T Clone<T>()
        {
            // Shallow copy: reference members such as Collision and Font are shared with the
            // original, and the cast throws if T is not a type of this object.
            return (T)this.MemberwiseClone();
        }

        public virtual void CustomDraw(IDrawer2D drawer)
        {

        }
    }
}
