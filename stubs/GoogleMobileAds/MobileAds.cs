// Stands in for the Google Mobile Ads SDK's start-up call (GoogleMobileAds.Api.MobileAds).
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        // Nothing to start: the ad service stand-in needs no set-up.
        public static void Initialize(string appId)
        {
        }
    }
}
