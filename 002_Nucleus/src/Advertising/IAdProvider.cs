using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Nucleus.Advertising
{
    /// <summary>
    /// Interface for an Ad service provider. Support mandatory for Xbox and Windows Phone.
    /// </summary>
    public interface IAdProvider : IDisposable
    {
        /// <summary>
        /// Indicates the ad that is shown, or will be shown.
        /// </summary>
        List<IAd> Ads { get; set; }
        /// <summary>
        /// Initialize the provider with a string identifying the application.
        /// </summary>
        /// <param name="appID"></param>
        void Initialize(string appID);
        
        /// <summary>
        /// Idenfities an ad with its id.
        /// </summary>
        /// <param name="adID">ID of the ad</param>
        /// <param name="position">Position of the ad</param>
        /// <param name="useGPS">Wether to use GPS to return location-based ads. May not work in Windows.</param>
        /// <returns></returns>
        IAd MakeAd(string adID, Rectangle position, bool useGPS);
        /// <summary>
        /// HideAds and ShowAds take no argument, so they affect every ad at once; use IAd.Visible
        /// for a single ad.
        /// </summary>
        void HideAds();
        void ShowAds();
        /// <summary>
        /// Removes one ad; the provider itself is released through IDisposable.Dispose.
        /// </summary>
        void RemoveAd(IAd ad);

    }
}
