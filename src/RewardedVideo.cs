/*
 * Shows how long until the next rewarded video can be watched, refreshing once a second while
 * enabled. PlayVideo starts an ad only once that wait limit has passed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RewardedVideo : MonoBehaviour
{
	[SerializeField]
	private GameObject countdownObject;
	[SerializeField]
	private Text countdownText;
	[SerializeField]
	private Image countdownIconWait, countdownIconReady;

	private InfiniteRunner.Game.DataManager dataManager;
	private long seconds_passed;
	private Coroutine routine;



	private void OnEnable()
	{
		routine = StartCoroutine(UpdateCountdown());
	}
	private void OnDisable()
	{
		if (routine != null)
		{
			StopCoroutine(routine);
		}
	}


	private IEnumerator UpdateCountdown()
	{
		while (true)
		{
			// DataManager may not exist yet when this is enabled, so the loop retries at the end
			// of each frame until the instance is set.
			if (dataManager == null)
			{
				yield return new WaitForEndOfFrame();
				dataManager = InfiniteRunner.Game.DataManager.instance;
				continue;
			}

			long timeWatchedRewardedVideo = dataManager.GetRewardedVideosWatchedTime();

			DateTime now = DateTime.Now;
			// File time counts 100-nanosecond ticks, so dividing by 10,000,000 gives whole seconds
			// since the stored time. The stored value must be in the same file-time units.
			seconds_passed = (now.ToFileTimeUtc() - timeWatchedRewardedVideo) / 10000000;

			if (seconds_passed > _Cn.rewardAdLimitSeconds)
			{
				countdownText.text = "Free";
				if (countdownIconWait.gameObject.activeSelf)
				{
					countdownIconWait.gameObject.SetActive(false);
					countdownIconReady.gameObject.SetActive(true);
				}
			}
			else
			{
				float secondsLeft = _Cn.rewardAdLimitSeconds - seconds_passed;
				// Less than a minute left is shown as "0h 1m" instead of being formatted.
				if (secondsLeft < 60.0f)
				{
					countdownText.text = "0h 1m";
				}
				else
				{
					countdownText.text = _Cn.TransformFloatIntoTime(secondsLeft);
				}

				// The icons are swapped only when the shown state changes.
				if (countdownIconReady.gameObject.activeSelf)
				{
					countdownIconReady.gameObject.SetActive(false);
					countdownIconWait.gameObject.SetActive(true);
				}
			}

			yield return new WaitForSeconds(1);
		}
	}

	public void PlayVideo()
	{
		// dataManager is set only by the countdown coroutine, so this expects that coroutine to
		// have found DataManager first.
		long timeWatchedRewardedVideo = dataManager.GetRewardedVideosWatchedTime();

		DateTime now = DateTime.Now;
		seconds_passed = (now.ToFileTimeUtc() - timeWatchedRewardedVideo) / 10000000;

		if (seconds_passed < _Cn.rewardAdLimitSeconds)
		{
			PersistentUI.instance.ShowInfoPanel("You can watch the next video once the countdown is finished.");
			return;
		}

		InfiniteRunner.Game.AdsManager.instance.ShowAd();
	}
}
