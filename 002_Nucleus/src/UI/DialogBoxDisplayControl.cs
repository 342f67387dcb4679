/*
 * Shows a portrait panel with a name label. The constructor only stores three image names and sets
 * the sizes and origin. LoadContent creates three BackgroundControl children from those names, in
 * the order back image, character picture, third image, and attaches the label to the character
 * picture. Picture_Back, Picture and Background therefore stay null until LoadContent runs, while
 * Text reads and writes the label directly and works at any time. The names are cleared once used,
 * so the children are built from them only on the first load.
 */
namespace Nucleus.UI
{
    using Microsoft.Xna.Framework;
    using Nucleus.UI.Controls;

    public class DialogBoxDisplayControl : UIControl
    {
        string pictureBox;

        string pictureBoxBack;

        string characterPicture;

        LabelControl nameControl = new LabelControl();

        public string Text
        {
            get { return this.nameControl.Text; }
            set { this.nameControl.Text = value; }
        }

        public DialogBoxDisplayControl(string pictureBox, string pictureBoxBack, string characterPicture)
        {
            this.pictureBox = pictureBox;
            this.pictureBoxBack = pictureBoxBack;
            this.characterPicture = characterPicture;
            this.RealSize = new Vector2(491f, 448f);
            this.CurrentSize = new Vector2(198, 198);
            this.Origin = new Vector2(0, -15);
        }

        public BackgroundControl Picture_Back { get; set; }

        public BackgroundControl Picture { get; set; }

        public BackgroundControl Background { get; set; }

        public override void LoadContent()
        {
            Picture_Back = this.AddControl(new BackgroundControl(pictureBoxBack));
            Picture_Back.Width = 98;
            Picture_Back.Height = 98;
            Picture_Back.Left = 0;
            Picture_Back.Top = -5;

            Picture = this.AddControl(new BackgroundControl(characterPicture));
            Picture.Width = 58;
            Picture.Height = 58;
            Picture.Left = 22;
            Picture.Top = 22;

            Background = this.AddControl(new BackgroundControl(pictureBox));
            Background.Width = 98;
            Background.Height = 88;

            // The names are not needed once the child controls hold them.
            pictureBox = null;
            characterPicture = null;
            pictureBoxBack = null;

            // The label belongs to Picture rather than to this panel, so its Left and Bottom are
            // set on a child of the character picture.
            this.Picture.AddControl(this.nameControl);
            this.nameControl.Left = 10;
            this.nameControl.Bottom = -40;
            this.nameControl.Scale = new Vector2(.7f);

            base.LoadContent();
        }
    }
}
