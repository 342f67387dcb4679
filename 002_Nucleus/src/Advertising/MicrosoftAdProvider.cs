using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Advertising.Mobile.Xna;
using System.Device.Location;

namespace Nucleus.Advertising
{
  /// <summary>
  /// Advertising provider using Microsoft's mobile ad provider.
  /// For more information, go to http://advertising.microsoft.com/developer-network/microsoft-mobile-advertising/microsoft-mobile-advertising-control
  /// </summary>
  public class MicrosoftAdProvider : IAdProvider
  {
    #region Properties
    /// <summary>
    /// The game component.
    /// </summary>
    public AdGameComponent GameComponentAd;
    /// <summary>
    /// A list of all the ads in use.
    /// </summary>
    public List<IAd> Ads { get; set; }
    #endregion

    public MicrosoftAdProvider()
    {
      Ads = new List<IAd>();
    }

    protected bool Initialized;
    protected GeoCoordinateWatcher gcw;
    /// <summary>
    /// Initializes the game component ads and AppID.
    /// </summary>
    public void Initialize(string AppID)
    {
      if (!Initialized)
      {
        // Without a game to host the component, the provider throws instead of running half set
        // up.
        if(Core.Instance.Game != null)
        {
          // AdGameComponent must be set up once with the game and AppID before any ad is created,
          // so MakeAd depends on this call.
          AdGameComponent.Initialize(Core.Instance.Game, AppID);
          GameComponentAd = AdGameComponent.Current;

          Core.Instance.Game.Components.Add(GameComponentAd);


          Initialized = true;
        }
        else
          throw new Exception("The Ad Manager requires the Engine's Game to be set!");
      }
    }
    /// <summary>
    /// Loads an ad.
    /// </summary>
    /// <param name="adID"></param>
    /// <param name="rect"></param>
    /// <returns></returns>
    public IAd MakeAd(string adID, Rectangle rect, bool useGPS)
    {
      // Fails with a null reference if Initialize has not run, because GameComponentAd is only set
      // there.
      DrawableAd ad = GameComponentAd.CreateAd(adID, rect, true);
      MicrosoftAd mad = new MicrosoftAd(ad);
      Ads.Add(mad);

      if (useGPS)
      {
        // Each GPS request makes a new watcher and overwrites the field, so an earlier watcher is
        // no longer held here.
        gcw = new GeoCoordinateWatcher();
        gcw.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(gcw_PositionChanged);
        // Ads stay off until a position arrives; if the watcher cannot start within five seconds
        // they stay off.
        if (!gcw.TryStart(true, TimeSpan.FromSeconds(5)))
          GameComponentAd.Enabled = false;
      }
      else
        GameComponentAd.Enabled = true;

      return mad;
    }
    /// <summary>
    /// Called when we attempt to acquire the user's GPS.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void gcw_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
    {
      // One position fix is enough, so the watcher is stopped on the first update.
      gcw.Stop();

      foreach (var ad in Ads)
      {
        // Every ad in the list must be a MicrosoftAd, or this cast throws.
        var a = (MicrosoftAd)ad;
        a.Ad.LocationLatitude = e.Position.Location.Latitude;
        a.Ad.LocationLongitude = e.Position.Location.Longitude;
      }

      GameComponentAd.Enabled = true;
    }
    /// <summary>
    /// Makes all ads disabled and not visible.
    /// </summary>
    public void HideAds()
    {
      GameComponentAd.Enabled = false;
      GameComponentAd.Visible = false;
    }
    /// <summary>
    /// Makes all ads enabled and visible.
    /// </summary>
    public void ShowAds()
    {
      GameComponentAd.Enabled = true;
      GameComponentAd.Visible = true;
    }
    /// <summary>
    /// Removes an ad.
    /// </summary>
    /// <param name="ad"></param>
    public void RemoveAd(IAd ad)
    {
      if (ad is MicrosoftAd)
      {
        var ad2 = (MicrosoftAd)ad;
        // Removes the ad from both the list and the component so that they stay in step.
        Ads.Remove(ad2); GameComponentAd.RemoveAd(ad2.Ad);
      }
    }

    #region IDisposable Members
    /// <summary>
    /// Disposes the ad provider.
    /// </summary>
    public void Dispose()
    {
      // Only clears the list; the ads already added to the game component stay there.
      Ads.Clear();
      Ads = null;
    }

    #endregion
  }
}
