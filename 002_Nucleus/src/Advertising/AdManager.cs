using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Linq;

namespace Nucleus.Advertising
{
    /// <summary>
    /// Manages the advertising engine.
    /// </summary>
    public class AdManager : IEngineManager
    {
        /// <summary>
        /// Ad providers.
        /// </summary>
        public Dictionary<AdProvider, IAdProvider> Providers { get; set; }

        /// <summary>
        /// Main constructor.
        /// </summary>
        public AdManager()
        {
            //Preset dictionary.
            Providers = new Dictionary<AdProvider, IAdProvider>();
        }

        /// <summary>
        /// Creates an ad.
        /// </summary>
        /// <param name="AppID">AppID for the ad's application.</param>
        /// <param name="AdID">AdID for the ad.</param>
        /// <param name="provider">Ad provider to use, will create the ad services if not set already.</param>
        /// <param name="rect">Location and size on screen.</param>
        /// <param name="useGPS">Whether the ad may use the location.</param>
        /// <returns></returns>
        public IAd MakeAd(string AppID, string AdID, AdProvider provider, Rectangle rect, bool useGPS)
        {
            IAdProvider ap;
            // There is one provider per AdProvider value, created on the first MakeAd for it.
            // AppID is used only at that creation, and later calls with another AppID reuse the
            // first provider.
            if (Providers.ContainsKey(provider))
            {
                ap = Providers[provider];
                return ap.MakeAd(AdID, rect, useGPS);
            }
            else
            {
                //Add it.
                switch (provider)
                {
                    // After the add, the recursive call takes the ContainsKey branch, so it
                    // recurses only once.
                    case AdProvider.Microsoft:
                        //Make an instance of the provider.
                        MicrosoftAdProvider map = new MicrosoftAdProvider();
                        //Initialize it.
                        map.Initialize(AppID);
                        //Add it.
                        Providers.Add(provider, map);
                        //Return this call.
                        return MakeAd(AppID, AdID, provider, rect, useGPS);
                }
            }

            // This is reached only for provider values that have no case above.
            return null;
        }

        /// <summary>
        /// Hides the ads - needed when pausing.
        /// </summary>
        public void HideAds()
        {
            // Only providers already created by MakeAd are affected.
            for (int i = 0; i < Providers.Count; i++)
            {
                Providers.Values.ElementAt(i).HideAds();
            }
        }

        /// <summary>
        /// Shows the ads.
        /// </summary>
        public void ShowAds()
        {
            for (int i = 0; i < Providers.Count; i++)
            {
                Providers.Values.ElementAt(i).ShowAds();
            }
        }

        /// <summary>
        /// Standard dispose.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < Providers.Count; i++)
            {
                Providers.Values.ElementAt(i).Dispose();
            }
            // Providers is null after this, so MakeAd, HideAds and ShowAds then throw
            // NullReferenceException. Reset leaves the providers untouched.
            Providers = null;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void Reset()
        {
        }
    }
}
