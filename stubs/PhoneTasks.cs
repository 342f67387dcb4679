// Stand-in for Windows Phone 7's Microsoft.Phone.Tasks launchers that the game calls. There is no
// phone shell here: Show prints what the phone would open.
using System;

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType
    {
        Applications = 1
    }

    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Console.WriteLine("[WebBrowserTask] open " + Uri);
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Console.WriteLine("[MarketplaceReviewTask] open the review page of this app");
        }
    }

    public class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }

        public string ContentIdentifier { get; set; }

        public void Show()
        {
            Console.WriteLine("[MarketplaceDetailTask] open the marketplace page of " + ContentType + " " + ContentIdentifier);
        }
    }
}
