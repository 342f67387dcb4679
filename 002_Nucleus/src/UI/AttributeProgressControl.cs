using Microsoft.Xna.Framework;
using Nucleus.UI.Controls;

namespace Nucleus.UI
{
    /// <summary>
    /// Attribute Progress control.
    /// </summary>
    public class AttributeProgressControl : UIControl
    {
        private ButtonControl button;
        /// <summary>
        /// Inits this UIControl with custom values.
        /// </summary>
        public AttributeProgressControl(string textureName, string backTexName)
        {
            // RealSize is the source texture size and CurrentSize the on-screen size of the bar
            // area.
            RealSize = new Vector2(204, 32);
            CurrentSize = new Vector2(41, 8);
            Value = 0;

            TextureBarName = textureName;
            BackgroundTextureName = backTexName;

            // The background sits 3 units up and left of the control so it frames the bar.
            BackgroundControl = new BackgroundControl(BackgroundTextureName)
            {
                RealSize = new Vector2(238, 64),
                CurrentSize = new Vector2(47, 13),
                Top = -3,
                Left = -3
            };

            TextureBarControl = new BackgroundControl(TextureBarName)
            {
                RealSize = new Vector2(238, 64),
                CurrentSize = new Vector2(41, 7),
                Top = 0,
                Left = -3
            };

            ButtonAddVisible = true;
            BonusTextVisible = true;

            AddControl<BackgroundControl>("Background", BackgroundControl);

            AddControl<BackgroundControl>("BarBackground", TextureBarControl);

            // The add button uses the same texture for normal and pressed states, so a press shows
            // no visual change.
            button = AddControl<ButtonControl>("ButtonAdd", new ButtonControl());
            button.ButtonTextureName = "textures\\ui\\buttonadd";
            button.ButtonTextureNamePress = "textures\\ui\\buttonadd";
            button.RealSize = new Vector2(67, 64);
            button.CurrentSize = new Vector2(15, 15);
            button.Top = -4;
            button.Right = -62;

            var label = AddControl<LabelControl>("Text", new LabelControl());
            label.Text = Text;
            // The label is placed to the left of the control by its own width plus a margin; the
            // Text setter recomputes this with a scaled 8 unit margin.
            label.Left = -(label.CurrentSize.X + 15);
            label.Top = CurrentSize.Y / 2f - 4 * GlobalScale.Y;

            var bonus = AddControl<LabelControl>("Bonnus", new LabelControl());
            // The bonus label reads as class bonus, a plus sign, then item bonus; with BonusClass
            // 2 and Bonus 5 it shows "2+5".
            bonus.Text = BonusClass + "+" + Bonus;
            bonus.Left = 48 * GlobalScale.X;
            bonus.Top = CurrentSize.Y / 2f - 4 * GlobalScale.Y;

            var wroteValue = AddControl<LabelControl>("ValueLabel", new LabelControl());
            wroteValue.Font = Core.Instance.ContentManager.Load<NucleusFont>("fonts\\nFont12");
            wroteValue.Left = CurrentSize.X / 2f * GlobalScale.X - wroteValue.Width;
            wroteValue.Top = CurrentSize.Y / 2f - 4 * GlobalScale.Y;
            wroteValue.Color = Color.White;
        }

        /// <summary>
        /// Gets the + Button.
        /// </summary>
        public ButtonControl ButtonAdd
        {
            get
            {
                return button;
            }
        }

        /// <summary>
        /// Gets or sets if the Add button should be visible.
        /// </summary>
        public bool ButtonAddVisible { get; set; }
        /// <summary>
        /// Gets or sets if the bonus text should be visible.
        /// </summary>
        public bool BonusTextVisible { get; set; }

        /// <summary>
        /// Gets or sets the progress bar.
        /// </summary>
        public string TextureBarName { get; set; }

        /// <summary>
        /// Gets or sets the progress background.
        /// </summary>
        public string BackgroundTextureName { get; set; }

        /// <summary>
        /// Gets or sets the display text.
        /// </summary>
        public string Text
        {
            get
            {
                // Text reads through the child label, so it only works after the "Text" control
                // has been added in the constructor.
                return GetControl<LabelControl>("Text").Text;
            }
            set
            {
                var label = GetControl<LabelControl>("Text");
                label.Text = value;
                label.Left = -(label.CurrentSize.X + 8 * GlobalScale.X);
            }
        }

        /// <summary>
        /// Gets or sets the bonus for this attribute by items and so on.
        /// </summary>
        public int Bonus { get; set; }
        /// <summary>
        /// Gets or sets the bonus for the given class/job.
        /// </summary>
        public int BonusClass { get; set; }
        /// <summary>
        /// Gets or sets the value representing 1 - 100.
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Background control.
        /// </summary>
        public BackgroundControl BackgroundControl { get; set; }
        /// <summary>
        /// Texture bar control.
        /// </summary>
        public BackgroundControl TextureBarControl { get; set; }

        /// <summary>
        /// Update this Control.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Labels and button visibility are refreshed every frame from the properties, so
            // changes to them show on the next Update.
            GetControl<LabelControl>("Bonnus").Text = BonusClass + "+" + Bonus;
            GetControl<LabelControl>("Bonnus").Visible = BonusTextVisible;
            GetControl<LabelControl>("ValueLabel").Text = Value.ToString();
            ButtonAdd.Visible = ButtonAddVisible;
        }

        /// <summary>
        /// Custom draw method. Called after all UIControls are drawn!
        /// </summary>
        public override void CustomDraw(Rendering.IDrawer2D drawer)
        {
            base.CustomDraw(drawer);

            var size = TextureBarControl.CurrentSize;
            // Bar width grows linearly with Value: width = RealSize.X * background scale / 100 *
            // Value. With RealSize.X 238, scale 0.2 and Value 50 this gives 23.8. Values below 1
            // keep the bar at width 1.
            size.X = Value >= 1 ? (TextureBarControl.RealSize.X * BackgroundControl.Scale.X / 100f) * Value : 1;

            TextureBarControl.CurrentSize = size;
        }
    }
}
