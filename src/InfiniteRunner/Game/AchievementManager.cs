/*
 * Loads achievement definitions from a JSON resource, records completed achievements in player
 * prefs, chooses and persists a daily mission, and pays coins with a notification when an
 * achievement or the daily mission is completed. Start reads the list. After a short real-time
 * delay, DailyMissionInit either rolls a new mission on a new day or restores the stored one.
 * UpdateProgress refreshes the progress of selected achievements from statistics and data, then
 * completes any that are at full progress. Other code reaches the manager through the static
 * instance set in Awake. The DataManager, GameManager, AudioManager and StatisticManager instances
 * must exist by Start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using InfiniteRunner.Game.GUI;
using SIS;
using UnityEngine;
using VacuumShaders.CurvedWorld;

namespace InfiniteRunner.Game
{
	/// <summary>
	/// JsonUtility fills the public fields. category and enum_title stay strings and are parsed
	/// into enums on demand. progress is a property, which JsonUtility does not fill, so it is only
	/// set at runtime.
	/// </summary>
	[System.Serializable]
	public struct Achievement
	{
		public string category;
		public string title;
		public string enum_title;
		public string description;
		public int quantity;
		public bool is_daily;
		public int reward;
		public int progress { get; set; }

		public AchievementCategory GetCategory()
		{
			// Enum.Parse throws if the string matches no member name.
			return (AchievementCategory)System.Enum.Parse(typeof(AchievementCategory), this.category);
		}

		public AchievementTitle GetEnumTitle()
		{
			return (AchievementTitle)System.Enum.Parse(typeof(AchievementTitle), this.enum_title);
		}

		public float CalculateProgress()
		{
			// The division runs before quantity is checked. A quantity of 0 yields infinity or
			// NaN, and the branches below turn that into 0. Example: progress 3 with quantity 4
			// gives 0.75; progress 5 with quantity 4 is capped at 1.
			float p = ((float)this.progress / (float)this.quantity);

			if (this.quantity > 0 && p < 1)
			{
				return p;
			}
			else if (this.quantity > 0 && p >= 1)
			{
				return 1;
			}
			else
			{
				return 0.0f;
			}
		}
	}

	[System.Serializable]
	public class AchievementListObject
	{
		/// <summary>
		/// JsonUtility cannot deserialize a top-level list, so the JSON root must be an object
		/// holding an achievementsList array.
		/// </summary>
		public List<Achievement> achievementsList;
	}

	public class AchievementManager : MonoBehaviour
	{
		public static AchievementManager instance;

		[HideInInspector]
		public List<Achievement> AchievementsList;

		private DataManager dataManager;
		private GameManager gameManager;
		private AudioManager audioManager;
		private StatisticManager statisticManager;

		public bool instantGUINotification = true;

		/// <summary>
		/// Stays at its all-default value until DailyMissionInit assigns it. IsDailyMission treats
		/// that default as "no mission today".
		/// </summary>
		private Achievement todaysMission;


		#region PlayerPrefs

		/// <summary>
		/// Stored as 1 or 0. A missing key reads 0, which means not complete.
		/// </summary>
		private bool prefs_IsTodaysMissionComplete
		{
			get
			{
				return PlayerPrefs.GetInt(_Cn.prefs_IsTodaysMissionComplete) == 1 ? true : false;
			}
			set
			{
				PlayerPrefs.SetInt(_Cn.prefs_IsTodaysMissionComplete, value ? 1 : 0);
			}
		}
		/// <summary>
		/// Holds the integer value of the mission's AchievementTitle.
		/// </summary>
		private int prefs_TodaysMission
		{
			get
			{
				return PlayerPrefs.GetInt(_Cn.prefs_TodaysMission);
			}
			set
			{
				PlayerPrefs.SetInt(_Cn.prefs_TodaysMission, value);
			}
		}

		#endregion

		public void Awake()
		{
			instance = this;
		}

		public void Start()
		{
			dataManager = DataManager.instance;
			gameManager = GameManager.instance;
			audioManager = AudioManager.instance;
			statisticManager = StatisticManager.instance;

			string temp_json = JsonFileReader.LoadJsonAsResource("achievements.json");
			// Replaces the whole list. GetAchievement, GetDailyMission and UpdateProgress all rely
			// on it being loaded.
			AchievementsList	= JsonUtility.FromJson<AchievementListObject>(temp_json).achievementsList;

			StartCoroutine(this.DailyMissionInit());
		}



		private IEnumerator DailyMissionInit()
		{
			// Waits 0.25 seconds of real time, unaffected by timeScale, before touching the main
			// menu canvas and the notification displayer.
			yield return new WaitForSecondsRealtime(0.25f);

			// On a new day a fresh mission is always rolled and the completion flag cleared.
			// Otherwise an incomplete mission is restored from prefs. The popup shows twice the
			// reward, which matches what CompleteAchievement pays.
			if (dataManager.IsNewDay() || !prefs_IsTodaysMissionComplete)
			{
				if(dataManager.IsNewDay())
				{
					prefs_IsTodaysMissionComplete = false;
					CanvasLogicMainMenu.instance.OnEnter();
					todaysMission = GetDailyMission();
					prefs_TodaysMission = (int)todaysMission.GetEnumTitle();
					CanvasLogicMainMenu.instance.SetDailyMissionPopupData(todaysMission.description, todaysMission.reward * 2);
				}
				else
				{
					// If the stored value matches no loaded entry, GetAchievement logs an error
					// and returns the default, which IsDailyMission then reads as no mission.
					todaysMission = GetAchievement((AchievementTitle)prefs_TodaysMission);
					CanvasLogicMainMenu.instance.SetDailyMissionPopupData(todaysMission.description, todaysMission.reward * 2);
				}

				NotificationDisplayer.instance.SetNotificationCount(_Cn.notification_daily, 1);
			}
			else
			{
				// When today's mission is already complete, todaysMission keeps its default value.
				NotificationDisplayer.instance.SetNotificationCount(_Cn.notification_daily, 0);
			}

		}

		/// <summary>
		/// A title matching today's mission is handled only as the daily mission. It pays double
		/// the reward at most once per day, guarded by the prefs flag, and only when
		/// considerDailyMission is true. Any other title has its Ach_ flag set on first completion.
		/// With newAchievement false only that flag is stored, with no reward, sound or server
		/// call. A repeat call for a completed title does nothing.
		/// </summary>
		public void CompleteAchievement(AchievementTitle completedAchEnumTitle, bool newAchievement = true, bool considerDailyMission = true)
		{

			if (IsDailyMission(completedAchEnumTitle))
			{
				if (considerDailyMission && !prefs_IsTodaysMissionComplete)
				{
					CanvasLogicNotification.instance.ShowNotificationPanel(this.todaysMission.description, this.todaysMission.reward * 2, false);
					prefs_IsTodaysMissionComplete = true;
					statisticManager.SetDailyMissionComplete();

					dataManager.AddToCoins(this.todaysMission.reward * 2, false, false);
					CanvasLogicInGame cli = CanvasLogicInGame.instance;
					cli.SetCoinCount(dataManager.GetLevelCoins(Currencies.skipass, true), false);
					cli.ToggleSecondaryCoinsGroup();

					NotificationDisplayer.instance.SetNotificationCount(_Cn.notification_daily, 0);
				}
			}
			else if (!IsAchievementCompleted(completedAchEnumTitle))
			{

				PlayerPrefsX.SetBool("Ach_" + completedAchEnumTitle.ToString(), true);

				if (newAchievement)
				{
					Achievement completedAchievement = GetAchievement(completedAchEnumTitle);
					// A default struct means the title was not in the list. The completion flag is
					// already saved, but nothing is paid.
					if (completedAchievement.Equals(new Achievement()))
					{
						return;
					}

					CanvasLogicNotification.instance.ShowNotificationPanel(completedAchievement.title + " completed!", completedAchievement.reward, true);
					audioManager.PlaySoundEffect(SoundEffects.SkipassSoundEffect, 0);

					// Outside an active run the reward is added to the total through
					// AdjustTotalCoins. During a run it goes through AddToCoins and the in-game
					// counter is refreshed.
					if (gameManager.gameState != GameState.Active)
					{
						dataManager.AdjustTotalCoins(true, completedAchievement.reward, false);
						// For this achievement the revive panel's ticket text is raised by the
						// reward directly. If the text is not an integer, it is left unchanged.
						if (completedAchievement.enum_title.Equals(AchievementTitle.WeAdmitItsAHardGame.ToString()))
							{
								int val = 0;
								if (System.Int32.TryParse(CanvasLogicReviveParent.instance.totalTicketsText.text, out val))
								{
									CanvasLogicReviveParent.instance.totalTicketsText.text = (val + completedAchievement.reward) + "";
								}
							}
					}
					else
					{
						dataManager.AddToCoins(completedAchievement.reward, false, false);
						CanvasLogicInGame cli = CanvasLogicInGame.instance;
						cli.SetCoinCount(dataManager.GetLevelCoins(Currencies.skipass, true), false);
						cli.ToggleSecondaryCoinsGroup();
					}
                    // Sent to the server only for achievements completed with newAchievement true,
                    // after the local flag is stored.
                    GameManager.network.API_Set_Achievement(completedAchEnumTitle);
				}
			}
		}

		private bool IsDailyMission (AchievementTitle achEnumTitle)
		{
			// Checking for the default first avoids calling Enum.Parse on a null enum_title.
			if (todaysMission.Equals(new Achievement()))
			{
				return false;
			}
			else if (todaysMission.GetEnumTitle() == achEnumTitle)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool IsDailyMissionCompleted()
		{
			return prefs_IsTodaysMissionComplete;
		}

		public bool IsAchievementCompleted (AchievementTitle t)
		{
			return PlayerPrefsX.GetBool("Ach_" + t.ToString());
		}

		public Achievement GetAchievement(AchievementTitle enum_title)
		{
			// FirstOrDefault returns a default struct when nothing matches, and the comparison
			// with new Achievement() detects that. Callers must make the same check on the result.
			Achievement ach = AchievementsList.FirstOrDefault(a => a.GetEnumTitle() == enum_title);
			if (ach.Equals(new Achievement()))
			{
				Debug.LogError("Achievement " + enum_title.ToString() + " not found, critical error!");
				return new Achievement();
			}

			return ach;
		}

		public Achievement GetDailyMission()
		{
			IEnumerable<Achievement> dailyMissions = AchievementsList.Where(i =>
			{
				return i.is_daily == true;
			});
			// At least one daily entry must exist, because the random number is taken modulo their
			// count. Example: Next() returning 7 with 3 daily entries picks index 1.
			return dailyMissions.ElementAtOrDefault(new System.Random().Next() % dailyMissions.Count());
		}

		public void ResetAchievementsLocally()
		{
			foreach (AchievementTitle t in System.Enum.GetValues(typeof(AchievementTitle)))
			{
				// Deletes only the Ach_ flags, one for each enum member. The daily-mission prefs
				// are left untouched.
				PlayerPrefs.DeleteKey("Ach_" + t.ToString());
			}
		}

		/// <summary>
		/// Achievement is a struct, so each loop iteration edits a copy. The copy is written back
		/// at the end of the loop so the new progress and quantity are kept.
		/// </summary>
		public void UpdateProgress()
		{
			for (int i = 0; i < AchievementsList.Count; i++)
			{
				Achievement a = AchievementsList[i];

				if (a.GetEnumTitle().Equals(AchievementTitle.PennyPincher))
				{
					// The quantity comes from the number of CharName names, overriding the JSON
					// value.
					a.quantity = System.Enum.GetNames(typeof(CharName)).Length;
					a.progress = statisticManager.stats_TotalRewardAdWatched;
				}
				else if (a.GetEnumTitle().Equals(AchievementTitle.WeAdmitItsAHardGame))
				{
					a.progress = statisticManager.stats_FailCount;
				}
				else if (a.GetEnumTitle().Equals(AchievementTitle.CoinsCoinsCoins))
				{
					a.progress = dataManager.GetTotalCoins(Currencies.coins);
				}
				else if (a.GetEnumTitle().Equals(AchievementTitle.Powerups))
				{
					a.progress = statisticManager.stats_TotalPowerupsCollected;
				}
				else if (a.GetEnumTitle().Equals(AchievementTitle.ILoveTheSlope))
				{
					a.progress = dataManager.GetTotalCoins(Currencies.skipass);
				}
				else if (a.GetEnumTitle().Equals(AchievementTitle.EarlyBird))
				{
					// Counts purchased characters whose id is CHARACTER_ plus the upper-case enum
					// name. MaxValue is skipped, which is also why the quantity is one less than
					// the enum count. Example: nine CharName values including MaxValue give a
					// quantity of 8.
					System.Array charNames = System.Enum.GetValues(typeof(CharName));
					List<string> charkeyList = DBManager.GetAllPurchased(false);
					int ownedCount = 0;
					foreach (CharName name in charNames)
					{
						string id = "CHARACTER_" + name.ToString().ToUpper();
						if (charkeyList.Contains(id))
						{
							if (!name.Equals(CharName.MaxValue))
								ownedCount++;
						}
					}
					a.quantity = charNames.Length - 1;
					a.progress = ownedCount;
				}

				AchievementTitle at = (AchievementTitle)System.Enum.Parse(typeof(AchievementTitle), a.enum_title);
				// An exact comparison with 1 works because CalculateProgress caps at 1.
				// newAchievement is false here, so only the flag is stored. A title equal to
				// today's mission is still paid as the daily mission.
				if (a.CalculateProgress() == 1)
				{
					CompleteAchievement(at, false);
				}

				AchievementsList[i] = a;
			}

		}
	}
}
