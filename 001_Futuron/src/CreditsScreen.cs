/*
 * Shows a scrolling credits page over a dimmed menu background and returns to the options screen.
 * The constructor stacks labels into a scroll container by calling the Add methods in order. Each
 * method places its label at CurY and advances it, so entries appear top to bottom in call order.
 * Lines starting with the http prefix become tappable and open the browser after a confirmation
 * box. The hardware Back button and the on-screen back button both go through OnEndReset, which
 * swaps this screen for OptionsScreen once.
 */
using System;
using System.Text;
using Nucleus;
using Nucleus.UI;
using Nucleus.UI.Controls;
using Microsoft.Xna.Framework;
using Futuron.UI.Gameplay;
using Microsoft.Xna.Framework.Input;
using Microsoft.Phone.Tasks;

namespace Futuron
{
    public class CreditsScreen : MenuSystem
    {
        private ScrollContainerControl scroll;
        private LanguageDatabase credits;
        private bool returning;
        /// <summary>
        /// Running vertical cursor inside the scroll container, starting 10 units down and shared
        /// by all Add methods.
        /// </summary>
        public float CurY = 10f;

        public CreditsScreen()
            : base()
        {
            Core.Instance.AdManager.HideAds();
            Core.Instance.RenderManager2D.BackbufferColor = Color.Black;

            this.credits = Core.Instance.LanguageManager.GetDatabase("credits");
            LanguageDatabase language = Core.Instance.LanguageManager.GetDatabase("menus");

            BackgroundControl background = this.AddControl(new BackgroundControl("textures\\screens\\menu_back"));
            background.Width = 800f;
            background.Height = 480f;
            background.Scale = Vector2.One * .50f;
            background.Top = 0;

            BackgroundControl black = this.AddControl(new BackgroundControl());
            black.Left = 0;
            black.Top = 0;
            black.Width = 800;
            black.Height = 480;
            // Alpha 200 of 255 darkens the background image behind the text while leaving it
            // faintly visible.
            black.BackgroundColor = new Color(0, 0, 0, 200);

            this.scroll = this.AddControl(new ScrollContainerControl());
            this.scroll.Width = 400f;
            this.scroll.Height = 240f;
            this.scroll.BorderHeight = 10;

            // The first heading uses AddCategoryA, which skips the 25-unit gap that AddCategory
            // puts before each later heading.
            this.AddCategoryA(credits.GetString("programmers"));
            this.AddPerson("Alex Carter", "Gamertag: player_one SteamID: player_one_steam");
            this.AddPerson("Sam Porter", "Gamertag:  player_two");
            this.AddCategory("Design");
            this.AddPerson("Jordan Reyes", "Gamertag: player_three");
            this.AddCategory(credits.GetString("sound"));
            this.AddPerson("Chris Dalton", null);
            this.AddCategory("Directed by: Sam Porter");

            this.AddCategory("Info");
            this.AddPerson(credits.GetString("support"), "support@game.example");
            this.AddPerson(credits.GetString("suggestions"), "suggestions@game.example");
            this.AddPerson("Website", "http://game.example/");
            // Both strings are non-empty, so this adds a blank name line and a blank detail line
            // as vertical spacing.
            this.AddPerson(" ", " ");
            this.AddPerson("Version", "26.3.2013");


            ButtonControl back = this.AddControl(this.GetNewButton(language.GetString("back"), 75, 10));
            back.Right = 10;
            back.Bottom = 10;
            back.Collision.OnRelease += Backbutton_OnRelease;
        }

        /// <summary>
        /// Places the label at CurY, then advances CurY by its height plus 5, and centres it within
        /// an 800-unit span.
        /// </summary>
        public void AddCategoryA(string category)
        {
            LabelControl label = this.scroll.AddNewItem(new LabelControl());
            label.Text = category;
            label.Top = this.CurY;
            this.CurY += label.Height + 5;
            label.Left = RectangleUtil.CenterRectangleX((int)label.Width, 800);
        }

        public void AddCategory(string category)
        {
            LabelControl label = this.scroll.AddNewItem(new LabelControl());
            label.Text = category;
            // Example: with CurY at 40 and a 20-high label, the heading sits at 65 and CurY ends
            // at 90.
            this.CurY += 25;
            label.Top = this.CurY;
            this.CurY += label.Height + 5;
            label.Left = RectangleUtil.CenterRectangleX((int)label.Width, 800);
        }

        /// <summary>
        /// Adds a name line and, when gtag is non-empty, a detail line under it followed by a
        /// 10-unit gap instead of 5. A null or empty gtag gives only the name line.
        /// </summary>
        public void AddPerson(string name, string gtag)
        {
            LabelControl label = this.scroll.AddNewItem(new LabelControl());
            label.Text = name;
            label.Top = this.CurY;
            this.CurY += label.Height + 5;
            label.Left = RectangleUtil.CenterRectangleX((int)label.Width, 800);

            if (!string.IsNullOrEmpty(gtag))
            {
                LabelControl gamertag = this.scroll.AddNewItem(new LabelControl() { Text = gtag });
                gamertag.Left = RectangleUtil.CenterRectangleX((int)gamertag.Width, 800);
                gamertag.Top = this.CurY;
                this.CurY += gamertag.Height + 10;

                // Only http links get the tap handler; any other text stays plain.
                if (gamertag.Text.StartsWith("http://"))
                    gamertag.Collision.OnRelease += Link_OnRelease;
            }
        }

        private void Link_OnRelease(UICollisionZone2D zone, bool inside)
        {
            // Acts only when the release lands inside the label and the user confirms. The label's
            // own text becomes the address, so it must be an absolute URI or new Uri throws.
            if (inside && System.Windows.MessageBox.Show(credits.GetString("opensite"), "", System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK)
            {
                UIControl control = zone.Parent;
                LabelControl label = (LabelControl)control;
                string text = label.Text;
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = new Uri(text);
                webBrowserTask.Show();
            }
        }

        public override void Update()
        {
            base.Update();

            if (Core.Instance.InputManager.IsButtonPress(Buttons.Back))
                this.OnEndReset();
        }

        private void Backbutton_OnRelease(UICollisionZone2D zone, bool inside)
        {
            if (inside)
                this.OnEndReset();
        }
        private void OnEndReset()
        {
            // The returning flag stops a second press, from either button, from adding another
            // OptionsScreen.
            if (!this.returning)
            {
                Core.Instance.ControlManager.RemoveControl(this);
                Core.Instance.ControlManager.AddControl<OptionsScreen>(new OptionsScreen());
                this.returning = true;
            }
        }

        private ButtonControl GetNewButton(string text, float left, float top)
        {
            ButtonControl button = new ButtonControl(100f, 54f);
            button.Scale = Vector2.One * .5f;
            button.ButtonTextureName = "textures\\ui\\button_use_item";
            button.ButtonTextureNamePress = "textures\\ui\\button_use_item_hover";
            button.Text = text;
            button.Left = left;
            button.Top = top;
            // Centres the label in the button, scaling the button size by the global UI scale
            // before subtracting half the label size.
            button.Label.Top = button.Height / 2 * UIControl.GlobalScale.Y - button.Label.Height / 2;
            button.Label.Left = button.Width / 2 * UIControl.GlobalScale.X - button.Label.Width / 2;
            button.Label.Color = Color.White;
            return button;
        }
    }
}
