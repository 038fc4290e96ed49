// Stands in for the Google Mobile Ads SDK's start-up call (GoogleMobileAds.Api.MobileAds).
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static string AppId { get; private set; }

        public static void Initialize(string appId)
        {
            AppId = appId;
        }
    }
}
