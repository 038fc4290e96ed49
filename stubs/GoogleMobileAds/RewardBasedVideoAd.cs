// Stands in for the Google Mobile Ads SDK's RewardBasedVideoAd and the ad service behind it: no
// network; an ad loads on a later frame (fails while the device is offline or when NoFill is set),
// shows for VideoSeconds of real time, then rewards and closes. Close() is the viewer leaving early:
// closed without a reward.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        // The ad unit's reward and the service's answers; a host or test may change them.
        public static string RewardType = "skipasses";
        public static double RewardAmount = 10;
        public static float VideoSeconds = 15f;
        public static bool NoFill;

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
                string error = Application.internetReachability == NetworkReachability.NotReachable ? "Network Error"
                    : NoFill ? "No fill" : null;
                if (error != null)
                {
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = error });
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
            if (watched && OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = RewardType, Amount = RewardAmount });
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}
