// Stands in for the Google Mobile Ads SDK's RewardBasedVideoAd and the ad service behind it: no
// network; an ad loads on a later frame (fails while the device is offline),
// shows for VideoSeconds of real time, then rewards and closes. Close() is the viewer leaving early:
// closed without a reward.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        // How long a video plays; a host or test may change it.
        public static float VideoSeconds = 15f;

        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public AdRequest LastRequest { get; private set; }
        public bool IsShowing { get; private set; }

        bool loaded;
        int shows;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            LastRequest = request;
            Engine.Post(() =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "Network Error" });
                    return;
                }
                loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded || IsShowing) return;
            loaded = false;
            IsShowing = true;
            int show = ++shows;
            Engine.Post(() => { if (IsShowing && show == shows) Finish(true); }, VideoSeconds);
        }

        public void Close()
        {
            if (IsShowing) Finish(false);
        }

        void Finish(bool watched)
        {
            IsShowing = false;
            if (watched && OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "skipasses", Amount = 10 });
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}
