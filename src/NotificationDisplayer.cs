/*
 * Shows counts on keyed badge objects plus a main badge that holds their sum, and pulses the image
 * scale of every visible badge. Start indexes the inspector list by key into dictNotifs.
 * SetNotificationCount then updates one entry through its Count setter and recomputes the main
 * badge from TotalNotifications. Pulse, started in OnEnable, moves one shared scale between 1 and
 * TargetScale and applies it through ScaleAll.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NotificationDisplayer : MonoBehaviour
{
    public static NotificationDisplayer instance;

    //Configuration
    [Serializable]
    public class Notification
    {
        public string key;
        public GameObject guiObject;

        private uint count;
        public uint Count
        {
            get
            {
                return count;
            }
            set
            {
                // Passing true also finds inactive children, which is needed because a zero count
                // leaves guiObject inactive. Without a Text component, the new value is not
                // stored.
                Text text = guiObject.GetComponentInChildren<Text>(true);
                if (!text)
                {
                    Debug.LogError("Gui notification object has no text component in children");
                    return;
                }

                // With truncateAfter at 9: 0 hides the badge, 7 shows "7", and 12 shows "9+".
                if (value == 0)
                {
                    guiObject.SetActive(false);
                }
                else if (value <= truncateAfter)
                {
                    text.text = value.ToString();
                    guiObject.SetActive(true);
                }
                else
                {
                    text.text = truncateAfter.ToString() + "+";
                    guiObject.SetActive(true);
                }
                count = value;
            }
        }

        public void Scale(float scaleFactor)
        {
            // Hidden badges keep their last scale. GetComponentInChildren below also skips
            // inactive children.
            if (!guiObject.activeSelf)
                return;

            Image image = guiObject.GetComponentInChildren<Image>();
            if(image == null)
            {
                Debug.LogError("Notification picture is not initialized");
                return;
            }
            image.transform.localScale = Vector3.one * scaleFactor;
        }
    }
    public const uint truncateAfter = 9;

    public Notification mainNotification;
    public Notification[] notifications;

    public float TargetScale;
    public float AnimationTimeSeconds;

    
    /// <summary>
    /// Sums only the keyed entries. mainNotification is not in the dictionary, so it is never
    /// counted in the total.
    /// </summary>
    public uint TotalNotifications
    {
        get
        {
            uint totalNotifications = 0;
            foreach (KeyValuePair<string, Notification> notifPair in dictNotifs)
                totalNotifications += notifPair.Value.Count;

            return totalNotifications;
        }
    }

    //Private
    private Dictionary<string, Notification> dictNotifs = new Dictionary<string, Notification>();
    
    /// <summary>
    /// These persist across disable and enable, so a restarted pulse continues from the scale it
    /// stopped at.
    /// </summary>
    private float _currentScale = InitScale;
    private bool _upScale = true;
    
    private float _deltaTime;
    private float _dx;

    const float InitScale = 1.0f;
    const int FramesCount = 100;

    //Logic
    //=====================================
    void Awake()
    {
        instance = this;
    }
	void Start ()
    {
        //Init animation
        _deltaTime = this.AnimationTimeSeconds / FramesCount;
        // Example: TargetScale 1.2 and AnimationTimeSeconds 0.5 give steps of 0.002 with 0.005 s
        // waits. WaitForSeconds resumes no sooner than the next frame, so at 60 fps one half cycle
        // takes about 1.7 s.
        _dx = (TargetScale - InitScale) / FramesCount;

        //Init notifications
        foreach (Notification notif in notifications)
        {
            // On a duplicate key the first entry is kept, and the later one is neither added nor
            // hidden.
            if (dictNotifs.ContainsKey(notif.key))
            {
                Debug.LogError("Duplicated entry in notifications: " + notif.key);
                continue;
            }

            notif.guiObject.SetActive(false);
            dictNotifs.Add(notif.key, notif);
        }
    }

    void OnEnable()
    {
        // On first activation OnEnable runs before Start, so the first pulse step uses zero _dx
        // and zero _deltaTime while dictNotifs is still empty.
        StartCoroutine(Pulse());
    }
    
    //Interface
    //===============================
    public void SetNotificationCount(string key, uint count)
    {
        Notification notif;
        if (!dictNotifs.TryGetValue(key, out notif))
        {
            Debug.LogError("Incorrect key for notifications specified: " + key);
            return;
        }

        notif.Count = count;
        // Example: counts of 3 and 8 total 11, so the main badge shows "9+".
        mainNotification.Count = TotalNotifications;
    }

    enum en_pulseDir { grow, shrink };
    //Animation
    private IEnumerator Pulse()
    {
        while (true)
        {
            while (_upScale)
            {
                _currentScale += _dx;
                // Clamping to TargetScale and clearing _upScale hand over to the shrink loop. If
                // TargetScale is 1, _dx is 0 and the grow phase never ends.
                if (_currentScale > TargetScale)
                {
                    _upScale = false;
                    _currentScale = TargetScale;
                }

                ScaleAll(_currentScale);
                
                yield return new WaitForSeconds(_deltaTime);
            }

            while (!_upScale)
            {
                _currentScale -= _dx;
                // Clamping to 1 and setting _upScale starts the next grow phase.
                if (_currentScale < InitScale)
                {
                    _upScale = true;
                    _currentScale = InitScale;
                }

                ScaleAll(_currentScale);

                yield return new WaitForSeconds(_deltaTime);
            }
        }
    }

    private void ScaleAll(float scaleFactor)
    {
        foreach (KeyValuePair<string, Notification> notifPair in dictNotifs)
        {
            if (notifPair.Value == null)
            {
                Debug.LogError("Entry in the notifications is not initialized");
                continue;
            }

            notifPair.Value.Scale(scaleFactor);
        }

        mainNotification.Scale(scaleFactor);
    }
}
