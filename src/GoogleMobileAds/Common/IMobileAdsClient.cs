/*
 * Declares client calls that initialize ads with an app id and set app volume, mute and iOS
 * pause-on-background behavior.
 */
using GoogleMobileAds.Api;



namespace GoogleMobileAds.Common
{
    using UnityEngine;

    public interface IMobileAdsClient
    {
        void Initialize(string appId);

        void SetApplicationVolume(float volume);

        void SetApplicationMuted(bool muted);

        void SetiOSAppPauseOnBackground(bool pause);
    }
}
