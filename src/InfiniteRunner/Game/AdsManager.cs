using GoogleMobileAds.Api;
using InfiniteRunner.Game.GUI;
using System;
using UnityEngine;

namespace InfiniteRunner.Game
{
    public class AdsManager : MonoBehaviour
    {
        public static AdsManager instance;

        private RewardBasedVideoAd rewardBasedVideo;

        private DataManager dataManager;

        private bool revive = false;

        private int failedToLoad;

        private bool interestBasedAds
        {
            get { return PlayerPrefsX.GetBool("prefs_interestBasedAds", false); }
        }

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            dataManager = DataManager.instance;

#if UNITY_ANDROID
            string appId = "ADMOB_ANDROID_APP_ID";
#elif UNITY_IPHONE
        string appId = "ADMOB_IOS_APP_ID";
#else
        string appId = "unexpected_platform";
#endif

            // Initialize the Google Mobile Ads SDK.
            MobileAds.Initialize(appId);

            // Get singleton reward based video ad reference.
            rewardBasedVideo = RewardBasedVideoAd.Instance;

            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

            RequestRewardBasedVideo();
        }

        private void RequestRewardBasedVideo()
        {
#if UNITY_ANDROID
            string adUnitId = "ADMOB_ANDROID_REWARDED_AD_UNIT_ID";
#elif UNITY_IPHONE
        string adUnitId = "ca-app-pub-3940256099942544/1712485313";
#else
        string adUnitId = "unexpected_platform";
#endif

            AdRequest.Builder builder = new AdRequest.Builder();

            if (!interestBasedAds)
            {
                // Use the Google NPA service since the user does not consent to an interest-based experience
                builder.AddExtra("npa", "1");
            }

            AdRequest request = builder.Build();
            rewardBasedVideo.LoadAd(request, adUnitId);
        }

        public bool IsRewardedVideoLoaded()
        {
            return rewardBasedVideo.IsLoaded();
        }

        public void ShowAd(bool forRevive = false)
        {
            var audioManager = AudioManager.instance;
            revive = forRevive;

            if (rewardBasedVideo.IsLoaded())
            {
                if (!revive)
                {
                    // pause audio when showing rewarded ad
                    audioManager.ToggleMusic(false, false);
                    audioManager.ToggleSoundEffects(false, false);
                }

                rewardBasedVideo.Show();
            }
            else
            {
                PersistentUI.instance.ShowInfoPanel("Not video available at the moment, please try again later!");
                RequestRewardBasedVideo(); //try to load for next time
            }
        }

        #region For rewarded ads

        public void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            string type = args.Type;
            double amount = args.Amount;
            print(
                "HandleRewardBasedVideoRewarded event received for "
                            + amount.ToString() + " " + type);

            if (revive)
            {
                CanvasLogicReviveParent.instance.HandleRewardedVideoReturn(true);
                revive = false;
            }
            else
            {
                dataManager.SetRewardedVideosWatchedNow();
                DataManager.instance.AdjustTotalCoins(true, (int)amount, false);
                PersistentUI.instance.ShowInfoPanel("You have received " + amount + " skipasses!");
            }
            dataManager.IncrementRewardedVideosWatchedTotal();

        }

        public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            MonoBehaviour.print("HandleRewardBasedVideoLoaded event received");
            failedToLoad = 0;
        }

        public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            MonoBehaviour.print(
                "Rewarded video ad failed to load: " + args.Message);

            if (failedToLoad < 3) //try reloading 3 times in a row if failed
            {
                RequestRewardBasedVideo();
                failedToLoad++;
            }

        }

        public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            var audioManager = AudioManager.instance;

            if (revive)
            {
                if (CanvasLogicReviveParent.instance == null)
                {
                    Debug.LogError("Something went wrong with CanvasLogicReviveParent.instance");
                    return;
                }
                CanvasLogicReviveParent.instance.HandleRewardedVideoReturn(false);
                revive = false;
            }
            else //only when ad shown from shop!
            {
                //resume audio after finishing watching rewarded video
                if (AudioManager.instance.playAudio_Music) audioManager.ToggleMusic(true, false);
                if (AudioManager.instance.playAudio_SFX) audioManager.ToggleSoundEffects(true, false);
            }
            RequestRewardBasedVideo();
        }
        #endregion
    }
}
