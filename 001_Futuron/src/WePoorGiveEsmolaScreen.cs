/*
 * Screen that shows localized text from the "esmola" language database and three buttons: one
 * opens the app's marketplace detail page, one opens the marketplace review page, and one goes
 * back. Going back, by button or by the hardware Back key, removes and disposes this screen and
 * adds a new MainMenuScreen. The goingBack flag keeps that from happening twice.
 */
using Futuron;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nucleus;
using Nucleus.UI;
using Nucleus.UI.Controls;
using Microsoft.Phone.Tasks;

namespace Futuron
{
	public class WePoorGiveEsmolaScreen : UIControl
	{
		BackgroundControl background;

		/// <summary>
		/// Set once the screen has started going back, so a later button release or Back press does
		/// not open a second menu.
		/// </summary>
		bool goingBack = false;
		
		public WePoorGiveEsmolaScreen()
		{
			var lang = Core.Instance.LanguageManager.GetDatabase("esmola");
			
			var front = AddControl<BackgroundControl>(new BackgroundControl("textures\\screens\\menu_front"));

			front.Width = 800;
			front.Height = 480;
			// An 800x480 image drawn at half scale.
			front.Scale = Vector2.One * 0.5f;

			var label = AddControl<LabelControl>(new LabelControl());

            label.IsFixedWidth = true;
            label.IsMultiline = true;

			label.Top = 170;
			label.Left = 100;
			label.Width = 550;

			label.Text = lang.GetString("esmola");


			// All three buttons sit at top 150, at left 250, 50 and 150.
			var button = AddControl<ButtonControl>(GetNewButton(lang.GetString("comprar"), 250f, 150));
			
			button.Collision.OnRelease += Collision_OnRelease;

			var back = AddControl<ButtonControl>(GetNewButton(lang.GetString("voltar"), 50f, 150));

			back.Collision.OnRelease += back_OnRelease;


			var rateButton = AddControl<ButtonControl>(GetNewButton(lang.GetString("classifique"), 150f, 150));

			rateButton.Collision.OnRelease += RateCollision_OnRelease;
		}

		void RateCollision_OnRelease(UICollisionZone2D zone, bool inside)
		{
			MarketplaceReviewTask marketReviewTask = new MarketplaceReviewTask();
			marketReviewTask.Show();
		}

		void Collision_OnRelease(UICollisionZone2D zone, bool inside)
		{
			MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
			marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
			marketplaceDetailTask.ContentIdentifier = "MARKETPLACE_APP_ID";
			marketplaceDetailTask.Show();
		}

		void back_OnRelease(UICollisionZone2D zone, bool inside)
		{
			// Removes this screen from the control manager before disposing it, then opens the
			// menu.
			if (!goingBack)
            {
                Core.Instance.ControlManager.RemoveControl(this);
                Dispose();
                Core.Instance.ControlManager.AddControl<MainMenuScreen>(new MainMenuScreen());
                goingBack = true;

            }
		}

		public override void Update()
		{
			base.Update();

			// Base update runs first. The hardware Back key takes the same path as the back
			// button.
			if (Core.Instance.InputManager.IsButtonPress(Buttons.Back) && !goingBack)
			{
                Core.Instance.ControlManager.RemoveControl(this);
                Dispose();
                Core.Instance.ControlManager.AddControl<MainMenuScreen>(new MainMenuScreen());
                goingBack = true;
			}
		}

		ButtonControl GetNewButton(string text, float left, float top)
		{

			// 180x97 buttons drawn at half scale, with the label centred in white.
			var btn = new ButtonControl(180, 97);
			btn.Scale = Vector2.One * 0.5f;

			btn.ButtonTextureName = "textures\\ui\\button_use_item";
			btn.ButtonTextureNamePress = "textures\\ui\\button_use_item_hover";

			btn.Text = text;
			btn.Left = left;
			btn.Top = top;
			btn.CentralizeLabel();
			btn.Label.Color = Color.White;

			return btn;
		}
	}
}
