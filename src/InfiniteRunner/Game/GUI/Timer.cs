using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
	/// <summary>
	/// The GUI clock and timer
	/// </summary>
	public class Timer : MonoBehaviour
	{
		[SerializeField]
		private Text Clock;

		[SerializeField]
		private Text upperDescription;

		[SerializeField]
		private Text lowerDescription;

		public bool countDown;
		public TimeSpan countDownUpperLimit = new TimeSpan(0, 0, 10);

		private Stopwatch timer;

		/// <summary>
		/// Starts the clock.
		/// </summary>
		public void StartClock()
		{
			timer.Start();
		}

		/// <summary>
		/// Stops the clock.
		/// </summary>
		public void StopClock()
		{
			timer.Stop();
		}

		/// <summary>
		/// Resets the clock.
		/// </summary>
		public void ResetClock()
		{
			timer.Reset();
		}

		void Start()
		{
			// The stopwatch exists only after Start, so the clock methods must not be called
			// before it runs.
			timer = new Stopwatch();
		}

		//Format timer text
		void Update()
		{
			TimeSpan toShow;
			if(countDown)
			{
				// Assign timer
				toShow = countDownUpperLimit - timer.Elapsed;
				// Stop if it reaches to zero
				if(toShow.TotalSeconds < 0)
				{
					// Returning before the text update leaves the last shown value, normally
					// 00:00, on screen.
					timer.Stop();
					return;
				}
			}
			else
			{
				// Assign timer
				toShow = timer.Elapsed;
				// Check if we exceed 99 minutes
				if(timer.Elapsed.TotalMinutes > 99)
				{
					UnityEngine.Debug.LogError("TIME SHOULD NOT EXCEED 99 minutes!");
					// Stop
					timer.Stop();
					return;
				}
			}

			string minutes = ((int) toShow.TotalMinutes).ToString().PadLeft(2, '0');
			string seconds = toShow.Seconds.ToString().PadLeft(2, '0');
			
			
			// Set the text per interval
			Clock.text = minutes + ":" + seconds;
		}
	}

}
