/*
 * Shows one slide-in notification at a time, for an achievement or a daily mission (only the icon
 * differs), with a description and a reward. Calls made while one is visible are queued.
 * HidingNotificationRoutine waits notificationDuration, slides the panel out through
 * StopNotificationRoutine, then shows the oldest queued item by calling ShowNotificationPanel
 * again. isNotificationHidden and notificationCoroutine are the shared state that decides between
 * queueing and showing. Other scripts reach it through the static instance set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
    public class CanvasLogicNotification : CanvasLogic
    {
        [Header("Notifications:")]
        [SerializeField]
        private RectTransform notification;

        [SerializeField]
        private Text textNotification;

        [SerializeField]
        private Text textNotificationReward;

        [SerializeField]
        private float notificationDuration;

        [SerializeField]
        private Image notificationIcon;

        [SerializeField]
        private Sprite achievementSprite;

        [SerializeField]
        private Sprite dailyMissionSprite;

        //Notification System
        private List<NotificationParameters> notificationQueue;
        /// <summary>
        /// Non-null while a shown notification waits to be hidden; StopNotificationRoutine clears
        /// it.
        /// </summary>
        private Coroutine notificationCoroutine;
        private bool isNotificationHidden;

        //Animations
        private const float notificationEntryTime = 0.5f;

        //Holds Key Information.
        struct NotificationParameters
        {
            public string descriptionText;
            public int rewardAmount;
            public bool isAchievement;

            public NotificationParameters(string descriptionText, int rewardAmount, bool isAchievement)
            {
                this.descriptionText = descriptionText;
                this.rewardAmount = rewardAmount;
                this.isAchievement = isAchievement;
            }
        }

        public static CanvasLogicNotification instance;

        private void Awake()
        {
            instance = this;
        }

        void Start()
        {
            // Starting hidden lets the first ShowNotificationPanel call display at once instead of
            // queueing.
            isNotificationHidden = true;
            notificationQueue = new List<NotificationParameters>();
        }

        public override void OnLeave()
        {
            if (notificationCoroutine != null)
            {
                // The queue is left untouched, so waiting items are shown only after a later
                // notification's timer runs out.
                StopCoroutine(notificationCoroutine);
                StopNotificationRoutine();
            }
        }

        public void ShowNotificationPanel(string descriptionText, int rewardAmount = 0, bool isAchievement = false)
        {
            //In case a Notification is already being displayed, add the Notification to a list that will be displayed after.
            if (!isNotificationHidden)
            {
                // Queued items are served in arrival order, because HidingNotificationRoutine
                // always takes index 0.
                var notification = new NotificationParameters(descriptionText, rewardAmount, isAchievement);
                notificationQueue.Add(notification);
                return;
            }

            //Setup
            textNotification.text = descriptionText;
            // The reward always gets a plus sign, so the default of 0 shows as +0.
            textNotificationReward.text = "+" + rewardAmount.ToString();

            //Change Notification Sprites
            if (isAchievement)
            {
                notificationIcon.sprite = achievementSprite;
            }
            else
            {
                notificationIcon.sprite = dailyMissionSprite;
            }


            //Play Animation Entry
            if (notificationCoroutine == null)
                LeanTween.moveY(notification, +400, notificationEntryTime);
            else
                StopCoroutine(notificationCoroutine);

            //Handle Notification Exit
            notificationCoroutine = StartCoroutine(HidingNotificationRoutine());
            isNotificationHidden = false;
        }

        IEnumerator HidingNotificationRoutine()
        {
            yield return new WaitForSeconds(notificationDuration);
            StopNotificationRoutine();

            //If there are notifications to be displayed, display them.
            if (notificationQueue.Count > 0)
            {
                // Hiding starts before the next item is shown, so the slide-out to Y -100 and the
                // new slide-in to Y +400 begin in the same frame, each over 0.5 s.
                var notification = notificationQueue[0];
                notificationQueue.RemoveAt(0);
                ShowNotificationPanel(notification.descriptionText, notification.rewardAmount, notification.isAchievement);
            }
        }

        void StopNotificationRoutine()
        {
            //Play Animation
            LeanTween.moveY(notification, -100, notificationEntryTime);

            //If there is not another notification, set the notification as hidden.
            isNotificationHidden = true;
            notificationCoroutine = null;
        }
    }
}
