// Stands in for the Google Mobile Ads SDK's event arguments: a load failure, a reward, and the
// native-template event the vendor interfaces in src/GoogleMobileAds/Common name.
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
