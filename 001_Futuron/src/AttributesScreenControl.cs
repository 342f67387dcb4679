/*
 * Builds a character-attributes panel and keeps it in step with the current player's character.
 * LoadContent creates named child controls once: six primary-attribute bars with add buttons,
 * eight derived-stat bars without them, and caption/value label pairs for experience, level, free
 * points and class. Update then looks those children up by the same string names every frame. It
 * spends a free point for each pressed add button, shows the add buttons only while points remain,
 * and copies the character's numbers into the bars and labels. The names passed to AddControl in
 * LoadContent and to GetControl in Update must match, and LoadContent must run before Update.
 */
using System.Text;
using Nucleus;
using Nucleus.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.UI.Controls;

namespace Futuron
{
    public class AttributesScreenControl : UIControl
    {
        public AttributesScreenControl ()
            : base ()
        {

        }

        /// <summary>
        /// Loaded in LoadContent before base.LoadContent runs; nothing in this class draws it.
        /// </summary>
        public Texture2D Background
        {
            get; set;
        }

        /// <summary>
        /// Makes a smaller bar with no add button for one derived stat, placed at the given left
        /// and top.
        /// </summary>
        private AttributeProgressControl GetStatusProgress(string text, float left, float top)
        {
            // The constructor gets the ...1 texture names; further down the names are replaced
            // with the ...2 pair once the sizes are set.
            var progress = new AttributeProgressControl("textures\\ui\\attributebar1", "textures\\ui\\attributebarbackground1");
            progress.BackgroundControl.RealSize = new Vector2(295, 42);
            progress.BackgroundControl.CurrentSize = new Vector2(58, 10);
            // The background starts 1 above the control's top and the bar 2 below it, so the
            // 10-high background (-1 to 9) surrounds the 5-high bar (2 to 7).
            progress.BackgroundControl.Top = -1;
            progress.TextureBarControl.RealSize = new Vector2(277, 24);
            progress.TextureBarControl.CurrentSize = new Vector2(53, 5);
            progress.TextureBarControl.Top = 2;
            // The control takes the inner bar's sizes, not the background's, so its CurrentSize.Y
            // is 5, and LoadContent uses that to space the rows.
            progress.RealSize = progress.TextureBarControl.RealSize;
            progress.CurrentSize = progress.TextureBarControl.CurrentSize;
            progress.TextureBarName = "textures\\ui\\attributebar2";
            progress.BackgroundTextureName = "textures\\ui\\attributebarbackground2";
            progress.Left = left;
            progress.Top = top;
            progress.Text = text;
            // Derived stats are not raised by hand, so the bonus text and add button are hidden.
            progress.BonusTextVisible = false;
            progress.ButtonAddVisible = false;
            return progress;
        }

        /// <summary>
        /// Loads the background before base.LoadContent, then sets Scale to 0.3 and starts
        /// disabled. The primary bars keep the default AttributeProgressControl sizes, so their row
        /// spacing depends on that default CurrentSize. The derived bars use the sizes from
        /// GetStatusProgress.
        /// </summary>
        public override void LoadContent()
        {
            Background = Nucleus.Core.Instance.ContentManager.Load<Texture2D>("textures\\ui\\attributes_screen_background");
            base.LoadContent();
            Scale = Vector2.One * 0.3f;

            Enabled = false;
            var barPath = "textures\\ui\\attributebar1";
            var backgroundPath = "textures\\ui\\attributebarbackground1";
            // The left column (For, Agi, Vit) sits at x 100, and each row is lower than the one
            // above by that row's CurrentSize.Y plus 12. The right column (Int, Des, Sor) at x 275
            // repeats this from the same top.
            var forAttribute = AddControl<AttributeProgressControl>("ForAttribute", new AttributeProgressControl(barPath, backgroundPath));
            forAttribute.Left = 100;
            forAttribute.Top = 87f;

            var agiAttribute = AddControl<AttributeProgressControl>("AgiAttribute", new AttributeProgressControl(barPath, backgroundPath));
            agiAttribute.Left = forAttribute.Left;
            agiAttribute.Top = forAttribute.Top + forAttribute.CurrentSize.Y + 12;

            var vitAttribute = AddControl<AttributeProgressControl>("VitAttribute", new AttributeProgressControl(barPath, backgroundPath));
            vitAttribute.Left = forAttribute.Left;
            vitAttribute.Top = agiAttribute.Top + agiAttribute.CurrentSize.Y + 12;

            var intAttribute = AddControl<AttributeProgressControl>("IntAttribute", new AttributeProgressControl(barPath, backgroundPath));
            intAttribute.Left = 275;
            intAttribute.Top = forAttribute.Top;

            var desAttribute = AddControl<AttributeProgressControl>("DesAttribute", new AttributeProgressControl(barPath, backgroundPath));
            desAttribute.Left = intAttribute.Left;
            desAttribute.Top = intAttribute.Top + intAttribute.CurrentSize.Y + 12;

            var sorAttribute = AddControl<AttributeProgressControl>("SorAttribute", new AttributeProgressControl(barPath, backgroundPath));
            sorAttribute.Left = intAttribute.Left;
            sorAttribute.Top = desAttribute.Top + desAttribute.CurrentSize.Y + 12;

            // Derived stats start 25 below the Vit bar, in columns at x 80, 195 and 320. With a
            // height of 5, each next row is 17 lower. If Ataque's top is T, AtqMag and Precisao
            // are at T+17 and T+34, and Defesa, DefMag and Esquiva are at T, T+17 and T+34. The
            // third column starts one row down: Critico at T+17, Velocidade at T+34.
            var ataque = AddControl<AttributeProgressControl>("Ataque", GetStatusProgress("Ataque:", 80, vitAttribute.Top + vitAttribute.CurrentSize.Y + 25));
            var atqMagico = AddControl<AttributeProgressControl>("AtqMag", GetStatusProgress("Atq Mag:", ataque.Left, ataque.Top + ataque.CurrentSize.Y + 12));
            var precisao = AddControl<AttributeProgressControl>("Precisao", GetStatusProgress("Precisão:", ataque.Left, atqMagico.Top + atqMagico.CurrentSize.Y + 12));

            var defesa = AddControl<AttributeProgressControl>("Defesa", GetStatusProgress("Defesa:", 195, ataque.Top));
            var defmag = AddControl<AttributeProgressControl>("DefMag", GetStatusProgress("Def Mag:", defesa.Left, defesa.Top + defesa.CurrentSize.Y + 12));
            var esquiva = AddControl<AttributeProgressControl>("Esquiva", GetStatusProgress("Esquiva:", defesa.Left, defmag.Top + defmag.CurrentSize.Y + 12));

            var critico = AddControl<AttributeProgressControl>("Critico", GetStatusProgress("Crítico:", 320, defesa.Top + defesa.CurrentSize.Y + 12));
            var velocidade = AddControl<AttributeProgressControl>("Velocidade", GetStatusProgress("Velocidade:", critico.Left, defmag.Top + defmag.CurrentSize.Y + 12));

            // Captions come from the "attributes" language database and replace the texts passed
            // to GetStatusProgress.
            var db = Core.Instance.LanguageManager.GetDatabase("attributes");
            forAttribute.Text = db.GetString("force");
            agiAttribute.Text = db.GetString("agility");
            vitAttribute.Text = db.GetString("vitality");
            intAttribute.Text = db.GetString("intelligence");
            desAttribute.Text = db.GetString("ability");
            sorAttribute.Text = db.GetString("luck");
            ataque.Text = db.GetString("attack");
            atqMagico.Text = db.GetString("atqmag");
            precisao.Text = db.GetString("precision");
            defesa.Text = db.GetString("defense");
            defmag.Text = db.GetString("defmag");
            esquiva.Text = db.GetString("dodge");
            critico.Text = db.GetString("critical");
            velocidade.Text = db.GetString("velocity");

            // Unlike the bars, label positions are multiplied by UIControl.GlobalScale. Each value
            // label is placed right after its caption's Width, so the caption's text and font must
            // be set before the value label's Left is computed.
            var expLabel = AddControl<LabelControl>("Exp", new LabelControl());
            expLabel.Text = "Exp:";
            expLabel.Top = 53 * UIControl.GlobalScale.Y;
            expLabel.Left = 24f * UIControl.GlobalScale.X;
            expLabel.Font = Nucleus.Core.Instance.ContentManager.Load<NucleusFont>("fonts/nFont12");

            var expTotalLabel = AddControl<LabelControl>("ExpTotal", new LabelControl());
            expTotalLabel.Top = expLabel.Top;
            expTotalLabel.Left = expLabel.Left + expLabel.Width + (5f * UIControl.GlobalScale.X);
            expTotalLabel.Font = expLabel.Font;
            // Value labels are set to white; captions keep LabelControl's default color.
            expTotalLabel.Color = "#FFFFFF".ToColor();

            var lvlLabel = AddControl<LabelControl>("Lvl", new LabelControl());
            lvlLabel.Text = db.GetString("level");
            lvlLabel.Top = expLabel.Top;
            lvlLabel.Left = 105 * UIControl.GlobalScale.X;
            lvlLabel.Font = Nucleus.Core.Instance.ContentManager.Load<NucleusFont>("fonts/nFont12");

            var lvlTotal = AddControl<LabelControl>("LvlTotal", new LabelControl());
            lvlTotal.Top = lvlLabel.Top;
            lvlTotal.Left = lvlLabel.Left + lvlLabel.Width + (8f * UIControl.GlobalScale.X);
            lvlTotal.Font = lvlLabel.Font;
            lvlTotal.Color = "#FFFFFF".ToColor();

            var attrLabel = AddControl<LabelControl>("Attr", new LabelControl());
            attrLabel.Text = db.GetString("att");
            attrLabel.Top = expLabel.Top;
            attrLabel.Left = 160 * UIControl.GlobalScale.X;
            attrLabel.Font = Nucleus.Core.Instance.ContentManager.Load<NucleusFont>("fonts/nFont12");

            var attrValueLabel = AddControl<LabelControl>("AttrValue", new LabelControl());
            attrValueLabel.Top = attrLabel.Top;
            attrValueLabel.Left = attrLabel.Left + attrLabel.Width + ( 16f * UIControl.GlobalScale.X) ;
            attrValueLabel.Font = attrLabel.Font;
            attrValueLabel.Color = "#FFFFFF".ToColor();

            var @class = AddControl<LabelControl>("Class", new LabelControl());
            // ClassValue's left edge comes from the width of this placeholder text. The class text
            // assigned at the end does not move ClassValue.
            @class.Text = "Name";
            @class.Top = expLabel.Top;
            @class.Left = 250 * UIControl.GlobalScale.X;
            @class.Font = Nucleus.Core.Instance.ContentManager.Load<NucleusFont>("fonts/nFont12");

            var classValue = AddControl<LabelControl>("ClassValue", new LabelControl());
            classValue.Top = @class.Top;
            classValue.Left = @class.Left + @class.Width + (5f * UIControl.GlobalScale.X);
            classValue.Font = @class.Font;
            classValue.Color = "#FFFFFF".ToColor();

            // This repeats the text already assigned to attrLabel, so it changes nothing; only the
            // class text is new.
            attrLabel.Text = db.GetString("att");
            @class.Text = db.GetString("class");
        }

        /// <summary>
        /// Runs base.Update first. Then, only while Player.Current is set, it applies button
        /// presses before refreshing the numbers, so a point spent this frame shows in the same
        /// frame.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (Player.Current != null)
            {
                // Each pressed add button moves one point from Attr into its attribute. Attr > 0
                // is checked again for every button, so with Attr = 1 and two buttons pressed
                // together, only the first in the order For, Agi, Vit, Int, Des, Sor gets the
                // point.
                if (GetControl<AttributeProgressControl>("ForAttribute").ButtonAdd.IsPressed &&
                    Player.Current.Character.Attributes.Attr > 0)
                {
                    Player.Current.Character.Attributes.For += 1;
                    Player.Current.Character.Attributes.Attr -= 1;
                }
                if (GetControl<AttributeProgressControl>("AgiAttribute").ButtonAdd.IsPressed &&
                    Player.Current.Character.Attributes.Attr > 0)
                {
                    Player.Current.Character.Attributes.Agi += 1;
                    Player.Current.Character.Attributes.Attr -= 1;
                }
                if (GetControl<AttributeProgressControl>("VitAttribute").ButtonAdd.IsPressed &&
                    Player.Current.Character.Attributes.Attr > 0)
                {
                    Player.Current.Character.Attributes.Vit += 1;
                    Player.Current.Character.Attributes.Attr -= 1;
                }
                if (GetControl<AttributeProgressControl>("IntAttribute").ButtonAdd.IsPressed &&
                    Player.Current.Character.Attributes.Attr > 0)
                {
                    Player.Current.Character.Attributes.Int += 1;
                    Player.Current.Character.Attributes.Attr -= 1;
                }
                if (GetControl<AttributeProgressControl>("DesAttribute").ButtonAdd.IsPressed &&
                    Player.Current.Character.Attributes.Attr > 0)
                {
                    Player.Current.Character.Attributes.Des += 1;
                    Player.Current.Character.Attributes.Attr -= 1;
                }
                if (GetControl<AttributeProgressControl>("SorAttribute").ButtonAdd.IsPressed &&
                    Player.Current.Character.Attributes.Attr > 0)
                {
                    Player.Current.Character.Attributes.Luk += 1;
                    Player.Current.Character.Attributes.Attr -= 1;
                }

                // Visibility is set after spending, so the buttons hide in the same frame the last
                // free point is used.
                GetControl<AttributeProgressControl>("ForAttribute").ButtonAdd.Visible = Player.Current.Character.Attributes.Attr > 0;
                GetControl<AttributeProgressControl>("AgiAttribute").ButtonAdd.Visible = Player.Current.Character.Attributes.Attr > 0;
                GetControl<AttributeProgressControl>("VitAttribute").ButtonAdd.Visible = Player.Current.Character.Attributes.Attr > 0;
                GetControl<AttributeProgressControl>("IntAttribute").ButtonAdd.Visible = Player.Current.Character.Attributes.Attr > 0;
                GetControl<AttributeProgressControl>("DesAttribute").ButtonAdd.Visible = Player.Current.Character.Attributes.Attr > 0;
                GetControl<AttributeProgressControl>("SorAttribute").ButtonAdd.Visible = Player.Current.Character.Attributes.Attr > 0;
            }
            // With no player, the bars and labels keep whatever values they last showed.
            if (Player.Current == null)
                return;
            // The (int) casts drop any fractional part, so 12.9 shows as 12.
            GetControl<AttributeProgressControl>("ForAttribute").Value = (int)Player.Current.Character.Attributes.For;
            GetControl<AttributeProgressControl>("AgiAttribute").Value = (int)Player.Current.Character.Attributes.Agi;
            GetControl<AttributeProgressControl>("VitAttribute").Value = (int)Player.Current.Character.Attributes.Vit;
            GetControl<AttributeProgressControl>("IntAttribute").Value = (int)Player.Current.Character.Attributes.Int;
            GetControl<AttributeProgressControl>("DesAttribute").Value = (int)Player.Current.Character.Attributes.Des;
            GetControl<AttributeProgressControl>("SorAttribute").Value = (int)Player.Current.Character.Attributes.Luk;
            GetControl<AttributeProgressControl>("Ataque").Value = (int)Player.Current.Character.Attributes.Atq;
            GetControl<AttributeProgressControl>("AtqMag").Value = (int)Player.Current.Character.Attributes.AtqM;
            GetControl<AttributeProgressControl>("Precisao").Value = (int)Player.Current.Character.Attributes.Prec;
            GetControl<AttributeProgressControl>("Defesa").Value = (int)Player.Current.Character.Attributes.Def;
            GetControl<AttributeProgressControl>("DefMag").Value = (int)Player.Current.Character.Attributes.DefM;
            GetControl<AttributeProgressControl>("Esquiva").Value = (int)Player.Current.Character.Attributes.Esq;
            GetControl<AttributeProgressControl>("Critico").Value = (int)Player.Current.Character.Attributes.Crit;
            GetControl<AttributeProgressControl>("Velocidade").Value = (int)Player.Current.Character.Attributes.Vel;
            // Shows experience as current/next, e.g. Exp 150 and NextExp 400 give "150/400".
            GetControl<LabelControl>("ExpTotal").Text = ((int)Player.Current.Character.Attributes.Exp).ToString() + "/" + ((int)Player.Current.Character.Attributes.NextExp).ToString();
            GetControl<LabelControl>("LvlTotal").Text = ((int)Player.Current.Character.Attributes.Lvl).ToString();
            // Shows free points over TotalAttr; TotalAttr is appended as is, without the int cast
            // the other numbers get.
            GetControl<LabelControl>("AttrValue").Text = ((int)Player.Current.Character.Attributes.Attr).ToString() + "/" + Player.Current.Character.Attributes.TotalAttr;
            // ClassValue is filled from Player.Current.Name.
            GetControl<LabelControl>("ClassValue").Text = Player.Current.Name;
        }
    }
}
