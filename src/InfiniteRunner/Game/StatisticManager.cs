/*
 * Stores the runner game's player statistics in PlayerPrefs and packs them for a GameSparks
 * request. Every property reads and writes straight through to PlayerPrefs, using a key taken from
 * statisticList by index. The only cached values are the per-character usage counts, which Start
 * copies into a dictionary. IncrementCharacterStats and GetFavoriteCharacter rerun Start before
 * touching that dictionary, so it matches the stored counts. GetGSRequestData reads the
 * properties, renames each key and serializes the set to JSON, while ResetStatisticsLocally
 * deletes every key in statisticList.
 */
using GameSparks.Api.Messages;
using GameSparks.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace InfiniteRunner.Game
{
    public class StatisticManager : MonoBehaviour
    {
        #region Singleton

        /// <summary>
        /// Assigned in Awake; when several instances wake, the one whose Awake runs last is held
        /// here.
        /// </summary>
        public static StatisticManager instance;

        #endregion

        /// <summary>
        /// The index in each accessor must be the position of this statistic's key in
        /// statisticList; a wrong index reads and writes another statistic's key.
        /// </summary>
        public int stats_PlayCount
        {
            get { return PlayerPrefs.GetInt(statisticList[0]); }
            set { PlayerPrefs.SetInt(statisticList[0], value); }
        }

        public int stats_FailCount
        {
            get { return PlayerPrefs.GetInt(statisticList[1]); }
            set { PlayerPrefs.SetInt(statisticList[1], value); }
        }

        public int stats_CoinsCollected
        {
            get { return PlayerPrefs.GetInt(statisticList[2]); }
            set { PlayerPrefs.SetInt(statisticList[2], value); }
        }

        public int stats_SkiPassesCollected
        {
            get { return PlayerPrefs.GetInt(statisticList[3]); }
            set { PlayerPrefs.SetInt(statisticList[3], value); }
        }

        public int stats_TotalCoinsCollected
        {
            get { return PlayerPrefs.GetInt(statisticList[4]); }
            set { PlayerPrefs.SetInt(statisticList[4], value); }
        }

        public int stats_TotalSkiPassesCollected
        {
            get { return PlayerPrefs.GetInt(statisticList[5]); }
            set { PlayerPrefs.SetInt(statisticList[5], value); }
        }

        public int stats_TotalPowerupsCollected
        {
            get { return PlayerPrefs.GetInt(statisticList[6]); }
            set { PlayerPrefs.SetInt(statisticList[6], value); }
        }

        /// <summary>
        /// Long values go through PlayerPrefsX, because PlayerPrefs itself stores only int, float
        /// and string.
        /// </summary>
        public long stats_HighScore
        {
            get { return PlayerPrefsX.GetLong(statisticList[7]); }
            set { PlayerPrefsX.SetLong(statisticList[7], value); }
        }

        public long stats_LastScore
        {
            get { return PlayerPrefsX.GetLong(statisticList[8]); }
            set { PlayerPrefsX.SetLong(statisticList[8], value); }
        }

        public long stats_TotalTravelled
        {
            get { return PlayerPrefsX.GetLong(statisticList[9]); }
            set { PlayerPrefsX.SetLong(statisticList[9], value); }
        }

        public int stats_DailyMissionsCompleted
        {
            get { return PlayerPrefs.GetInt(statisticList[10]); }
            set { PlayerPrefs.SetInt(statisticList[10], value); }
        }

        public int stats_TotalRewardAdWatched
        {
            get { return PlayerPrefs.GetInt(statisticList[11]); }
            set { PlayerPrefs.SetInt(statisticList[11], value); }
        }

        public float stats_TimePlayed
        {
            get { return PlayerPrefs.GetFloat(statisticList[12]); }
            set { PlayerPrefs.SetFloat(statisticList[12], value); }
        }

        /// <summary>
        /// Character counts are private, so other code changes them only through
        /// IncrementCharacterStats and reads them through GetFavoriteCharacter or the request data.
        /// </summary>
        private int stats_Character_Joey
        {
            get { return PlayerPrefs.GetInt(statisticList[13]); }
            set { PlayerPrefs.SetInt(statisticList[13], value); }
        }

        private int stats_Character_Anuk
        {
            get { return PlayerPrefs.GetInt(statisticList[14]); }
            set { PlayerPrefs.SetInt(statisticList[14], value); }
        }

        private int stats_Character_Amak
        {
            get { return PlayerPrefs.GetInt(statisticList[15]); }
            set { PlayerPrefs.SetInt(statisticList[15], value); }
        }

        private int stats_Character_Luke
        {
            get { return PlayerPrefs.GetInt(statisticList[16]); }
            set { PlayerPrefs.SetInt(statisticList[16], value); }
        }

        private int stats_Character_MissX
        {
            get { return PlayerPrefs.GetInt(statisticList[17]); }
            set { PlayerPrefs.SetInt(statisticList[17], value); }
        }

        private int stats_Character_Shila
        {
            get { return PlayerPrefs.GetInt(statisticList[18]); }
            set { PlayerPrefs.SetInt(statisticList[18], value); }
        }

        private int stats_Character_Dren
        {
            get { return PlayerPrefs.GetInt(statisticList[19]); }
            set { PlayerPrefs.SetInt(statisticList[19], value); }
        }

        private int stats_Character_Yeti
        {
            get { return PlayerPrefs.GetInt(statisticList[20]); }
            set { PlayerPrefs.SetInt(statisticList[20], value); }
        }

        /// <summary>
        /// Copy of the eight character counts keyed by CharName; it is null until Start runs.
        /// </summary>
        private Dictionary<CharName, int> characterUsage;
        /// <summary>
        /// The key order here defines the indices used by every accessor above, so inserting a key
        /// shifts all later indices; it is also the full set of keys that ResetStatisticsLocally
        /// deletes.
        /// </summary>
        private string[] statisticList = new string[21] {"stats_PlayCount", "stats_FailCount", "stats_CoinsCollected", "stats_SkiPassesCollected",
                                                        "stats_TotalCoinsCollected", "stats_TotalSkiPassesCollected", "stats_TotalPowerupsCollected",
                                                        "stats_HighScore", "stats_LastScore", "stats_TotalTravelled", "stats_DailyMissionsCompleted",
                                                        "stats_TotalRewardAdWatched", "stats_TimePlayed",
                                                        "stats_Character_Joey", "stats_Character_Anuk", "stats_Character_Amak",
                                                        "stats_Character_Luke", "stats_Character_MissX", "stats_Character_Shila",
                                                        "stats_Character_Dren", "stats_Character_Yeti"};

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            // Counts are read here and again before each use, so a reset or a restored account is
            // seen.
            characterUsage = new Dictionary<CharName, int>()
            {
                {CharName.Joey, stats_Character_Joey},
                {CharName.Amak, stats_Character_Amak},
                {CharName.Anuk, stats_Character_Anuk},
                {CharName.Luke, stats_Character_Luke},
                {CharName.MissX, stats_Character_MissX},
                {CharName.Shila, stats_Character_Shila},
                {CharName.Dren, stats_Character_Dren},
                {CharName.Yeti, stats_Character_Yeti}
            };
        }

        public void SetDailyMissionComplete()
        {
            // The ++ on the property reads the stored int and writes back one more at once, so a
            // stored 4 becomes 5 in PlayerPrefs.
            stats_DailyMissionsCompleted++;
        }

        /// <summary>
        /// The key is built from the enum name, so each CharName needs a matching stats_Character_
        /// entry. A name missing from the dictionary throws KeyNotFoundException.
        /// </summary>
        public void IncrementCharacterStats(CharName charName)
        {
            // Rebuilding the dictionary from PlayerPrefs first makes the increment start from the
            // stored count, e.g. a stored Luke count of 6 becomes 7, even if the keys were deleted
            // since the last call.
            Start();
            characterUsage[charName]++;
            // Persists the new count, so the dictionary and PlayerPrefs agree until something else
            // writes the key.
            PlayerPrefs.SetInt("stats_Character_" + charName, characterUsage[charName]);
        }

        public string GetFavoriteCharacter()
        {
            // Same refresh as in IncrementCharacterStats, so the answer follows the stored counts.
            Start();
            // Returns the enum name of the first pair whose count equals the highest count: with
            // Joey 3 and Yeti 5 the result is "Yeti". On a tie, or when every count is 0, the
            // first of those pairs that the dictionary enumerates wins.
            return characterUsage.FirstOrDefault(x => x.Value.Equals(characterUsage.Values.Max())).Key.ToString();
        }

        public GSRequestData GetGSRequestData()
        {
            // stats_CoinsCollected and stats_SkiPassesCollected are not sent; the other nineteen
            // statistics are.
            var playerStats = new Dictionary<string, string>
            {
                {"stats_PlayCount", stats_PlayCount.ToString() },
                {"stats_FailCount", stats_FailCount.ToString() },
                {"stats_TotalCoinsCollected", stats_TotalCoinsCollected.ToString() },
                {"stats_TotalSkiPassesCollected", stats_TotalSkiPassesCollected.ToString() },
                {"stats_TotalPowerupsCollected", stats_TotalPowerupsCollected.ToString() },
                {"stats_DailyMissionsCompleted", stats_DailyMissionsCompleted.ToString() },
                {"stats_TotalRewardAdWatched", stats_TotalRewardAdWatched.ToString() },
                {"stats_Character_Joey", stats_Character_Joey.ToString() },
                {"stats_Character_Amak", stats_Character_Amak.ToString() },
                {"stats_Character_Anuk", stats_Character_Anuk.ToString() },
                {"stats_Character_Luke", stats_Character_Luke.ToString() },
                {"stats_Character_MissX", stats_Character_MissX.ToString() },
                {"stats_Character_Shila", stats_Character_Shila.ToString() },
                {"stats_Character_Dren", stats_Character_Dren.ToString() },
                {"stats_Character_Yeti", stats_Character_Yeti.ToString() },
                {"stats_HighScore", stats_HighScore.ToString() },
                {"stats_LastScore", stats_LastScore.ToString() },
                {"stats_TotalTravelled", stats_TotalTravelled.ToString() },
                {"stats_TimePlayed", stats_TimePlayed.ToString() }
            };

            // The keys are copied to a list first because the loop removes and adds entries, and
            // changing a Dictionary while enumerating its own Keys throws
            // InvalidOperationException.
            var keys = new List<string>(playerStats.Keys);
            foreach (string item in keys)
            {
                string stat = playerStats[item];
                // Substring(6) drops the six-character "stats_" prefix, and the next line
                // lowercases the first letter, so "stats_PlayCount" becomes "playCount" and
                // "stats_Character_Yeti" becomes "character_Yeti".
                string attribute = item.Substring(6);
                attribute = char.ToLowerInvariant(attribute[0]) + attribute.Substring(1);
                // Renamed keys start lowercase while every original key starts with "stats_", so
                // Add never meets a key that already exists.
                playerStats.Remove(item);
                playerStats.Add(attribute, stat);
            }

            // The renamed map is serialized to JSON by GSJson and wrapped as GameSparks request
            // data.
            return new GSRequestData(GSJson.To(playerStats));
        }

        public void ResetStatisticsLocally()
        {
            foreach (string item in statisticList)
            {
                // Deleting a key leaves it absent rather than zero, so the int and float getters
                // fall back to PlayerPrefs' default of 0. The cached characterUsage is untouched
                // here, but the next Start call rereads it.
                PlayerPrefs.DeleteKey(item);
            }
        }
    }
}
