using Microsoft.Xna.Framework;

namespace Nucleus.Advertising
{
    /// <summary>
    /// Object that represents an ad.
    /// </summary>
    public interface IAd
    {
        /// <summary>
        /// Settable, so an ad can be moved or resized after MakeAd.
        /// </summary>
        Rectangle Bounds { get; set; }
        bool Visible { get; set; }
    }
}
