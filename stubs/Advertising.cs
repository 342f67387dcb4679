// Stand-in for the Microsoft Advertising SDK for XNA on Windows Phone 7
// (Microsoft.Advertising.Mobile.Xna), which cannot be had here. It serves no ads: each ad is a
// plain grey box drawn where the ad would be.
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Advertising.Mobile.Xna
{
    public class DrawableAd
    {
        public Microsoft.Xna.Framework.Rectangle DisplayRectangle { get; set; }

        public bool Visible { get; set; }

        public double LocationLatitude { get; set; }

        public double LocationLongitude { get; set; }
    }

    public class AdGameComponent : Microsoft.Xna.Framework.DrawableGameComponent
    {
        private readonly List<DrawableAd> ads = new List<DrawableAd>();
        private SpriteBatch spriteBatch;
        private Texture2D blank;

        private AdGameComponent(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            DrawOrder = int.MaxValue;
        }

        public static AdGameComponent Current { get; private set; }

        /// <summary>
        /// This stub ignores applicationId; the SDK uses it to identify the app it requests ads
        /// for.
        /// </summary>
        public static void Initialize(Microsoft.Xna.Framework.Game game, string applicationId)
        {
            Current = new AdGameComponent(game);
        }

        /// <summary>
        /// This stub ignores adUnitId and autoRotate; the SDK requests ads for that unit and, with
        /// autoRotate, refreshes them.
        /// </summary>
        public DrawableAd CreateAd(string adUnitId, Microsoft.Xna.Framework.Rectangle displayRectangle, bool autoRotate)
        {
            DrawableAd ad = new DrawableAd { DisplayRectangle = displayRectangle, Visible = true };
            ads.Add(ad);
            return ad;
        }

        public void RemoveAd(DrawableAd ad)
        {
            ads.Remove(ad);
        }

        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (spriteBatch == null)
            {
                spriteBatch = new SpriteBatch(GraphicsDevice);
                blank = new Texture2D(GraphicsDevice, 1, 1);
                blank.SetData(new[] { Microsoft.Xna.Framework.Color.White });
            }
            spriteBatch.Begin();
            foreach (DrawableAd ad in ads)
            {
                if (ad.Visible)
                    spriteBatch.Draw(blank, ad.DisplayRectangle, Microsoft.Xna.Framework.Color.DimGray);
            }
            spriteBatch.End();
        }
    }
}
