/*
 * Runs a one-time extraction of a packed model archive on a thread-pool thread when a button is
 * released. While that runs, Update raises a progress bar by a fixed step per frame. When
 * extraction ends, this screen is swapped for the next one. The loading and loaded flags are
 * shared with the worker: loading blocks a second start and the Back-button exit.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Nucleus;
using Nucleus.UI;
using Nucleus.UI.Controls;

namespace Futuron
{
	public partial class InstallationScreen : UIControl
	{
		void Collision_OnRelease(UICollisionZone2D zone, Boolean inside)
		{
			// Re-entry guard: once loading or loaded is set, further releases do nothing.
			if (!this.loading && !loaded)
			{
				zone.Parent.Visible = false;
				this.loading = true;
				ThreadPool.QueueUserWorkItem(o =>
				{
					Core.Instance.ContentManager.ExtractNucleusModel("models\\newseth2013\\newseth2013.7z");
					overlay.Visible = false;
					this.loaded = true;
					this.loading = false;
				});
			}
		}

		public override void Update()
		{
			base.Update();

			if (this.loading && this.bar.Value < 100)
			{
                // The bar does not track real progress; at 0.2 per frame it reaches 100 after
                // about 500 updates, however long extraction takes.
                this.bar.Value += 0.2f;
			}

			if (Core.Instance.InputManager.IsButtonPress(Buttons.Back) && !this.loading)
			{
				Core.Instance.Exit();
				return;
			}

			// Runs on the first Update after the worker sets loaded.
			if (this.loaded)
			{
				Core.Instance.ControlManager.RemoveControl(this);
				this.Dispose();
				Core.Instance.ControlManager.AddControl<WePoorGiveEsmolaScreen>(new WePoorGiveEsmolaScreen());
			}

		}

		private ButtonControl GetNewButton(string text, float left, float top)
		{
			ButtonControl button = new ButtonControl(180, 97);
			button.Scale = Vector2.One * 0.5f;
			button.ButtonTextureName = "textures\\ui\\button_use_item";
			button.ButtonTextureNamePress = "textures\\ui\\button_use_item_hover";
			button.Text = text;
			button.Left = left;
			button.Top = top;
			button.CentralizeLabel();

			button.Label.Color = Color.White;

			return button;
		}
	}
}
