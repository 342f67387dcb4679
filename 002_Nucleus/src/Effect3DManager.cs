/*
 * Keeps a single shared list of short-lived 3D effects, currently floating text, and turns it into
 * screen drawing. Update advances every effect by a fixed step, drops those whose time has reached
 * their duration and loads the font. CustomDraw then draws the remaining text only while a 3D
 * camera exists. Draw uses the font set in Update, so it relies on Update having run first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Nucleus.Rendering;
using Nucleus.UI;

namespace Nucleus
{
	public class Effect3DManager : UIControl
	{
		SpriteFont font;
		/// <summary>
		/// Added per Update call, not scaled by frame time: a default 2-second text needs about 40
		/// calls (2 / 0.05) to expire.
		/// </summary>
		float agregateTime = 0.05f;
		#region Singleton
		public static readonly Effect3DManager Singleton = new Effect3DManager();
		
		Effect3DManager() {
			EffectList = new Effect3DCollection();
		}
		#endregion
		
		public Effect3DCollection EffectList { get; set; }
		
		public void AddAnimatedText(Vector3 position, string text, Color color, float duration, float minSize, float maxSize) {
			// The text starts at the given point and ends 10 units straight up along Vector3.Up.
			EffectList.Add(new Text3D { IniPos = position, EndPos = position + Vector3.Up * 10, MinSize = minSize, MaxSize = maxSize, Duration = duration, Text = text, Color = color });
		}
		
		public void AddAnimatedText(Vector3 position, string text, Color color) {
			AddAnimatedText(position, text, color, 2, 1.7f, 3.1f);
		}

        public override void Update()
        {
			// Walks backwards so removing an entry does not shift an unvisited one into the
			// current index.
			for(int i = EffectList.Count - 1; i >= 0; i--) {
				IEffect3D effect = EffectList[i];
				if(effect.CurrentTime >= effect.Duration) {
					EffectList.Remove(effect);
				}
				else {
					effect.CurrentTime += agregateTime;
				}
			}
            font = Core.Instance.ContentManager.Load<SpriteFont>("Fonts\\Damage");
        }

		void Draw(IDrawer2D drawer, ICamera3D camera) {
			for(int i = EffectList.Count - 1; i >= 0; i--) {
				IEffect3D effect = EffectList[i];
				if(effect is Text3D) {
					Text3D text = (Text3D)effect;
					// A sphere whose radius is the current text size is tested, so text wholly
					// outside the view is skipped.
					if(camera.Frustum.Intersects(new BoundingSphere(text.CurrentPosition, text.CurrentSize))) {
						var pos = text.CurrentPosition.ToVector2();
						// Black copy first, then the coloured copy one unit up-left on top of it,
						// giving a drop shadow.
						drawer.DrawString(font, text.Text, pos, Color.Black, 0, Vector2.Zero, text.CurrentSize, SpriteEffects.None, 0);
						drawer.DrawString(font, text.Text, pos - Vector2.One, text.Color, 0, Vector2.Zero, text.CurrentSize, SpriteEffects.None, 0);
					}
				}
			}
		}
		
		public override void CustomDraw(IDrawer2D drawer) {
			// The numbers stand in a 3D scene: with no scene camera (the menus) they wait.
			if (Core.Instance.CameraManager.Camera3D != null)
				Draw(drawer, Core.Instance.CameraManager.Camera3D);
		}
	}
}
