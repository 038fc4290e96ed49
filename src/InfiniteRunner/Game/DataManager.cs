/*
 * Tracks one run's score, distance, coins and revives, turns them into achievement progress and
 * lifetime statistics, and keeps small flags and timestamps in PlayerPrefs. Awake registers the
 * static instance and detects a new calendar day. Start caches the other managers' singletons,
 * loads power-up levels and copies each achievement's target quantity into achConsDict. During a
 * run, AddToScore and AddToCoins update the run totals and the HUD and compare progress against
 * those targets. GameOver banks the run's coins and statistics, and ResetValues prepares the next
 * run and reapplies the board multiplier.
 */
using System;
using System.Collections.Generic;
using InfiniteRunner.Game.GUI;
using InfiniteRunner.Player;
using SIS;
using UnityEngine;

namespace InfiniteRunner.Game {
  public class DataManager : MonoBehaviour {
    public static DataManager instance;


    // game multipliers
    private int scoreMultGame;
    /// <summary>
    /// Run-only factor set by SetScoreMultiplierPowerup; it is multiplied with scoreMultGame only
    /// when GetScoreMultiplier(true) is asked.
    /// </summary>
    private int scoreMultGamePowerup;
    /// <summary>
    /// Unmultiplied distance at which scoreMultGame last grew, so each further step needs another
    /// 1000 units past it.
    /// </summary>
    private float multAmountOfLastIncrement;

    // player 
    private float score;
    private int levelPrimaryCoins;
    private int levelSecondaryCoins;
    private int reviveCount;
    /// <summary>
    /// Distance of the run before any multiplier; GetDistance returns it and the distance
    /// achievements test it.
    /// </summary>
    private float totalAmountWithoutMult;

    /// <summary>
    /// Filled in Start with four entries and indexed by casting PowerUpTypes, so those enum values
    /// must lie in 0 to 3.
    /// </summary>
    private int[] currentPowerupLevel;

    //publics
    public int StartingDist { get; private set; }

    private GameManager gameManager;
    private AchievementManager achievementManager;
    private StatisticManager statisticManager;
    private StaticData staticData;


    /// <summary>
    /// Seeds both dictionaries with 0 for every key so each lookup finds its key before Start
    /// replaces the targets with real quantities.
    /// </summary>
    public DataManager() {
      scoreMultGamePowerup = 1;
      gameManager = GameManager.instance;
      currentDay = DateTime.Now.Day;
      currentMonth = DateTime.Now.Month;


      achConsDict = new Dictionary<AchCons, int> {
        {AchCons.howLongCanThisGoOn_distance, 0},
        {AchCons.whoNeedsCoinsAnyway_distance, 0},
        {AchCons.leprechaun_coins, 0},
        {AchCons.coinsCoinsCoins_coins, 0},
        {AchCons.luckyMe_skipasses, 0},
        {AchCons.iLoveTheSlope_skipasses, 0},
        {AchCons.imNotEvenMad_resurrections, 0},
        {AchCons.PennyPincher_ads, 0}
      };

      achDict = new Dictionary<AchVars, int>() {
        {AchVars.distance_withoutCoins, 0},
        {AchVars.coins_total, 0},
        {AchVars.skipasses_total, 0},
        {AchVars.skipasses_total_run, 0},
        {AchVars.skipasses_run_collected, 0}
      };
    }

    private bool prefs_WatchedRewardedVideoThisRun {
      get { return PlayerPrefsX.GetBool("prefs_WatchedRewardedVideoThisRun"); }
      set { PlayerPrefsX.SetBool("prefs_WatchedRewardedVideoThisRun", value); }
    }

    private long prefs_LastTimeRewardedAdWatched {
      // The default of -1 marks a time never recorded; GetRewardedVideosWatchedTime replaces it.
      get { return PlayerPrefsX.GetLong("prefs_LastTimeRewardedAdWatched", -1); }
      set { PlayerPrefsX.SetLong("prefs_LastTimeRewardedAdWatched", value); }
    }

    private int prefs_LastDayPlayed {
      get { return PlayerPrefs.GetInt("prefs_LastDayPlayed"); }
      set { PlayerPrefs.SetInt("prefs_LastDayPlayed", value); }
    }

    private int prefs_LastMonthPlayed {
      get { return PlayerPrefs.GetInt("prefs_LastMonthPlayed"); }
      set { PlayerPrefs.SetInt("prefs_LastMonthPlayed", value); }
    }

    private bool prefs_IsFirstTimePlayer {
      get { return PlayerPrefsX.GetBool("prefs_IsFirstTimePlayer", true); }
      set { PlayerPrefsX.SetBool("prefs_IsFirstTimePlayer", value); }
    }

    public void Awake() {
      instance = this;


      // Only day and month are compared. Unsaved values read as 0, which no real day equals, so
      // the first launch counts as a new day. Storing today's values keeps later launches on the
      // same day from setting isNewDay again.
      if (prefs_LastDayPlayed != currentDay || prefs_LastMonthPlayed != currentMonth) {
        isNewDay = true;
        prefs_LastDayPlayed = currentDay;
        prefs_LastMonthPlayed = currentMonth;
      }
      
    }

    /// <summary>
    /// Reads other managers' singletons, so their instances must already be assigned when this
    /// runs.
    /// </summary>
    public void Start() {
      gameManager = GameManager.instance;
      achievementManager = AchievementManager.instance;
      statisticManager = StatisticManager.instance;
      staticData = StaticData.instance;


      totalAmountWithoutMult = 0f;
      score = 0;
      levelPrimaryCoins = 0;
      levelSecondaryCoins = 0;
      reviveCount = 0;

      currentPowerupLevel = new int[4];
      for (var i = 0; i < 4; i++) {
        currentPowerupLevel[i] = PlayerPrefs.GetInt(string.Format("PowerUp{0}", i), 0);
        // With enableAllPowerUps, a locked power-up (level 0) is raised to level 1 in memory only;
        // the saved value stays 0.
        if (currentPowerupLevel[i] == 0 && gameManager.enableAllPowerUps) currentPowerupLevel[i] = 1;
      }

      if (prefs_IsFirstTimePlayer) {
        prefs_IsFirstTimePlayer = false;
      }

      achConsDict[AchCons.howLongCanThisGoOn_distance] =
          achievementManager.GetAchievement(AchievementTitle.HowLongCanThisGoOn).quantity;
      achConsDict[AchCons.whoNeedsCoinsAnyway_distance] =
          achievementManager.GetAchievement(AchievementTitle.WhoNeedsCoinsAnyway).quantity;
      achConsDict[AchCons.leprechaun_coins] = achievementManager.GetAchievement(AchievementTitle.Leprechaun).quantity;
      achConsDict[AchCons.coinsCoinsCoins_coins] =
          achievementManager.GetAchievement(AchievementTitle.CoinsCoinsCoins).quantity;
      achConsDict[AchCons.luckyMe_skipasses] = achievementManager.GetAchievement(AchievementTitle.LuckyMe).quantity;
      achConsDict[AchCons.iLoveTheSlope_skipasses] =
          achievementManager.GetAchievement(AchievementTitle.ILoveTheSlope).quantity;
      achConsDict[AchCons.imNotEvenMad_resurrections] =
          achievementManager.GetAchievement(AchievementTitle.ImNotEvenMad).quantity;
      achConsDict[AchCons.PennyPincher_ads] = achievementManager.GetAchievement(AchievementTitle.PennyPincher).quantity;

      // Snapshots of lifetime totals; the coin checks add run progress to them, and GameOver
      // refreshes them.
      achDict[AchVars.coins_total] = statisticManager.stats_TotalCoinsCollected;
      achDict[AchVars.skipasses_total] = statisticManager.stats_TotalSkiPassesCollected;
    }


    public bool IsNewDay() {
      return isNewDay;
    }

    public void SetRewardedVideoShownThisRun(bool shown) {
      prefs_WatchedRewardedVideoThisRun = shown;
    }

    public bool GetRewardedVideoShownThisRun() {
      return prefs_WatchedRewardedVideoThisRun;
    }

    public void SetRewardedVideosWatchedNow() {
      // Stored as UTC file time, the count of 100-nanosecond ticks since 1601.
      prefs_LastTimeRewardedAdWatched = DateTime.Now.ToFileTimeUtc();
    }

    public long GetRewardedVideosWatchedTime() {
      // A never-set value is replaced and saved as a time 14340 seconds before now, so later calls
      // return a stored timestamp.
      if (prefs_LastTimeRewardedAdWatched == -1) {
        prefs_LastTimeRewardedAdWatched = DateTime.Now.AddSeconds(-(14340)).ToFileTimeUtc();
      }

      return prefs_LastTimeRewardedAdWatched;
    }

    public void IncrementRewardedVideosWatchedTotal() {
      statisticManager.stats_TotalRewardAdWatched++;

      // Once the lifetime count reaches the target, every later call calls CompleteAchievement
      // again.
      if (statisticManager.stats_TotalRewardAdWatched >= achConsDict[AchCons.PennyPincher_ads]) {
        achievementManager.CompleteAchievement(AchievementTitle.PennyPincher, true, true);
      }
    }

    /// <summary>
    /// The board's value is the integer in its store item's description. If the item is missing or
    /// the description does not parse, an error is logged and boardValue stays 0.
    /// </summary>
    public void SetBoardMultiplier(BoardName boardName) {
      IAPObject boardItem = IAPManager.GetIAPObject("BOARD_" + boardName.ToString().ToUpper());
      var boardValue = 0;
      if (boardItem != null) {
        var parsedValue = 0;
        if (int.TryParse(boardItem.description, out parsedValue)) {
          boardValue = parsedValue;
        }
        else {
          Debug.LogError("BOARD SPEED NOT CORRECTLY SET");
        }
      }
      else {
        Debug.LogError("BOARD NOT FOUND IN SIMPLEIAPSYSTEM: " + Boards.instance.SelectedBoard);
      }


      // Without the debug flags, StartingDist is (boardValue - 1) * 1000, and scoreMultGame ends
      // up equal to boardValue. For example, a description of "3" gives StartingDist 2000 and a
      // multiplier of 1 + 2000/1000 = 3, while debug_useMaxSpeed gives 50000 and 51.
      StartingDist = (_Cn.debug_useMinSpeed)
          ? 0
          : (_Cn.debug_useMaxSpeed)
              ? 50000
              : (boardValue - 1) * 1000;
      print("StartingDist " + StartingDist);

      scoreMultGame = 1 + (StartingDist / 1000);
      print("scoreMultGame " + scoreMultGame);
    }

    public void SetScoreMultiplierPowerup(int val) {
      scoreMultGamePowerup = val;
      // Pushes the combined multiplier to the HUD at once, so the display changes when the
      // power-up factor does.
      CanvasLogicInGame.instance.SetScoreMultiplier(GetScoreMultiplier(true));
    }

    public int GetScoreMultiplier(bool withIngame = false) {
      // With scoreMultGame 3 and a power-up factor of 2, this returns 3 without withIngame and 6
      // with it.
      return scoreMultGame * (withIngame ? scoreMultGamePowerup : 1);
    }

    public void CheckAndIncrementIngameScoreMultiplier() {
      // Needs strictly more than 1000 unmultiplied units since the last step and grows by at most
      // one per call. For example, a first call at 2500 raises the multiplier by one and records
      // 2500 as the new base.
      if (totalAmountWithoutMult - multAmountOfLastIncrement > 1000f) {
        scoreMultGame++;
        multAmountOfLastIncrement = totalAmountWithoutMult;
      }
    }

    /// <summary>
    /// The amount is added to distance unmultiplied and to score multiplied. With a multiplier of
    /// 6, an amount of 1.5 adds 1.5 to distance and 9 to score.
    /// </summary>
    public void AddToScore(float amount) {
      totalAmountWithoutMult += amount;
      //check currrent score mult and add to score variable
      var multiplier = GetScoreMultiplier(true);
      score += amount * multiplier;
      CanvasLogicInGame.instance.SetScore((int) score);
      CanvasLogicInGame.instance.SetScoreMultiplier(multiplier);

      // After a target is passed, these checks succeed on every call, so CompleteAchievement is
      // called each time.
      if (totalAmountWithoutMult >= achConsDict[AchCons.howLongCanThisGoOn_distance]) {
        achievementManager.CompleteAchievement(AchievementTitle.HowLongCanThisGoOn, true, true);
      }


      // distance_withoutCoins holds the distance at the last primary coin pickup and is reset to 0
      // in GameOver, so this measures the stretch since then.
      if (GetDistance() - achDict[AchVars.distance_withoutCoins] >=
          achConsDict[AchCons.whoNeedsCoinsAnyway_distance]) {
        achievementManager.CompleteAchievement(AchievementTitle.WhoNeedsCoinsAnyway, true, true);
      }
    }

    public void SetMultiplayerRank(float amount) {
      // Overwrites score instead of adding to it; the HUD shows it rounded to the nearest integer.
      score = amount;
      CanvasLogicInGame.instance.SetScore(Mathf.RoundToInt(score));
    }

    public float GetDistance() {
      return totalAmountWithoutMult;
    }

    public float GetScore() {
      return score;
    }

    /// <summary>
    /// Returns the run's new count for the chosen currency. Negative secondary amounts lower that
    /// count but not skipasses_total_run.
    /// </summary>
    public int AddToCoins(int amount, bool primaryCoin, bool pickedUp) {
      if (primaryCoin) {
        levelPrimaryCoins += amount;
        // Each primary coin restarts the coin-free stretch at the current distance.
        achDict[AchVars.distance_withoutCoins] = (int) GetDistance();

        if (levelPrimaryCoins >= achConsDict[AchCons.leprechaun_coins]) {
          achievementManager.CompleteAchievement(AchievementTitle.Leprechaun, true, true);
        }

        // Compares the lifetime total banked before this run plus this run's coins, so 950 banked
        // plus 60 collected reaches a target of 1000.
        if (achDict[AchVars.coins_total] + levelPrimaryCoins >=
            achConsDict[AchCons.coinsCoinsCoins_coins]) {
          achievementManager.CompleteAchievement(AchievementTitle.CoinsCoinsCoins, true, true);
        }


        return levelPrimaryCoins;
      }

      levelSecondaryCoins += amount;

      if (amount > 0) {
        // skipasses_total_run adds every positive amount, picked up or not, while
        // skipasses_run_collected counts one per pickup call whatever the amount.
        achDict[AchVars.skipasses_total_run] += amount;
        if (pickedUp) {
          achDict[AchVars.skipasses_run_collected]++;
        }
      }

      if (achDict[AchVars.skipasses_run_collected] >= achConsDict[AchCons.luckyMe_skipasses]) {
        achievementManager.CompleteAchievement(AchievementTitle.LuckyMe, true, true);
      }

      if (achDict[AchVars.skipasses_total] + levelSecondaryCoins >=
          achConsDict[AchCons.iLoveTheSlope_skipasses]) {
        achievementManager.CompleteAchievement(AchievementTitle.ILoveTheSlope, true, true);
      }

      return levelSecondaryCoins;
    }

    public int GetLevelCoins(Currencies curr, bool totalCollected = false) {
      switch (curr) {
        case Currencies.coins:
          return levelPrimaryCoins;
        case Currencies.skipass:
          // With totalCollected this returns the run's gross gain; otherwise it returns the net
          // count left after revive spending.
          return (totalCollected)
              ? achDict[AchVars.skipasses_total_run]
              : levelSecondaryCoins;
      }

      return 0;
    }

    public void AdjustTotalCoins(bool add, int amount, bool primaryCoin) {
      // Applies a signed change to the stored funds and reports it with currency id 1 for coins
      // and 2 for skipasses. Lifetime collection statistics grow only on additions.
      DBManager.IncreaseFunds((primaryCoin ? Currencies.coins : Currencies.skipass).ToString(),
          amount * (add ? 1 : -1));
      GameManager.network.API_Update_Currency(add, primaryCoin ? 1 : 2, amount);
      if (add) {
        if (primaryCoin) {
          statisticManager.stats_TotalCoinsCollected += amount;
        }
        else {
          statisticManager.stats_TotalSkiPassesCollected += amount;
        }
      }
    }

    public int GetTotalCoins(Currencies curr) {
      return DBManager.GetFunds(curr.ToString());
    }

    public bool CanPurchaseRevive() {
      // Counts the run's skipasses and the banked ones together.
      return (levelSecondaryCoins + GetTotalCoins(Currencies.skipass)) >= GetReviveCost();
    }

    public int GetReviveCost() {
      // Cost doubles with each revive and is capped at 100. With reviveSecondaryCoinCost 5,
      // revives 0 to 4 cost 10, 20, 40, 80, then 160 capped to 100. From count 7 on, it returns
      // 100 without the shift.
      if (reviveCount < 7) {
        int cost = staticData.reviveSecondaryCoinCost * (1 << reviveCount) * 2;
        return cost > 100 ? 100 : cost;
      }

      return 100;
    }

    public void Revive(bool free) {
      if (!free) {
        // Spends the run's skipasses first and takes only the rest from banked funds. A cost of 40
        // with 25 in the run leaves 0 in the run and deducts 15. The cost is read before
        // reviveCount grows, so the current price is charged.
        int primaryReviveSub = Mathf.Min(levelSecondaryCoins, GetReviveCost());
        levelSecondaryCoins -= primaryReviveSub;


        if (GetReviveCost() - primaryReviveSub > 0) {
          AdjustTotalCoins(false, GetReviveCost() - primaryReviveSub, false);
        }
      }

      reviveCount++;

      // Equality means it triggers only on the revive whose count matches the target exactly.
      if (reviveCount == achConsDict[AchCons.imNotEvenMad_resurrections]) {
        achievementManager.CompleteAchievement(AchievementTitle.ImNotEvenMad, true, true);
      }
    }


    public void GameOver() {
      // Keeps the three latest death distances by dropping the oldest and appending this run's, so
      // [a, b, c] becomes [b, c, d].
      var deathDist = new List<int>(PlayerPrefsX.GetIntArray("prefs_DeathDist", 0, 3));
      deathDist.RemoveAt(0);
      deathDist.Add((int) totalAmountWithoutMult);

      PlayerPrefsX.SetIntArray("prefs_DeathDist", deathDist.ToArray());

      // Coins are banked before the statistics update and snapshot refresh below, so the refreshed
      // totals include this run.
      AdjustTotalCoins(true, levelPrimaryCoins, true);
      AdjustTotalCoins(true, levelSecondaryCoins, false);

      // Reads the run's values, so it has to run before ResetValues clears them.
      UpdatePlayerPrefs();

      achDict[AchVars.distance_withoutCoins] = 0;
      achDict[AchVars.coins_total] = statisticManager.stats_TotalCoinsCollected;
      achDict[AchVars.skipasses_total] = statisticManager.stats_TotalSkiPassesCollected;
    }

    public void ResetValues() {
      // scoreMultGame is rebuilt by SetBoardMultiplier below, and distance_withoutCoins is cleared
      // in GameOver rather than here.
      multAmountOfLastIncrement = 0;
      totalAmountWithoutMult = 0f;

      scoreMultGamePowerup = 1;
      score = 0;
      levelPrimaryCoins = 0;
      levelSecondaryCoins = 0;
      reviveCount = 0;

      achDict[AchVars.skipasses_run_collected] = 0;
      achDict[AchVars.skipasses_total_run] = 0;

      SetBoardMultiplier(GameManager.boards.SelectedBoard);

      if (CanvasLogicInGame.instance != null) {
        CanvasLogicInGame.instance.SetScore(0);
        CanvasLogicInGame.instance.SetCoinCount(0, true);
        CanvasLogicInGame.instance.SetCoinCount(0, false);
      }
    }

    public void UpdatePlayerPrefs() {
      statisticManager.stats_PlayCount++;
      statisticManager.stats_CoinsCollected += GetLevelCoins(Currencies.coins);
      statisticManager.stats_SkiPassesCollected += GetLevelCoins(Currencies.skipass);
      statisticManager.stats_TotalTravelled += (long) GetDistance();
      statisticManager.IncrementCharacterStats(Characters.instance.SelectedCharacter);
      // A score of 0 leaves the high score, last score and stats upload untouched. A new high
      // score is sent only when it beats the stored one.
      if (GetScore() > 0) {
        if (GetScore() > statisticManager.stats_HighScore) {
          statisticManager.stats_HighScore = (long) GetScore();

          GameManager.network.API_Set_Highscore((long) GetScore());
        }

        statisticManager.stats_LastScore = (long) GetScore();
        GameManager.network.API_Set_Stats(statisticManager.GetGSRequestData());
      }
    }


    public GameObject GetChaseObjectPrefab() {
      return staticData.GetChaseObjectPrefab();
    }

    public string GetPowerUpTitle(PowerUpTypes powerUpType) {
      return staticData.GetPowerUpTitle(powerUpType);
    }

    public string GetPowerUpDescription(PowerUpTypes powerUpType) {
      return staticData.GetPowerUpDescription(powerUpType);
    }

    public GameObject GetPowerUpPrefab(PowerUpTypes powerUpType) {
      return staticData.GetPowerUpPrefab(powerUpType);
    }

    public int GetPowerUpLevel(PowerUpTypes powerUpTypes) {
      return currentPowerupLevel[(int) powerUpTypes];
    }

    public float GetPowerUpLength(PowerUpTypes powerUpType) {
      return staticData.GetPowerUpLength(powerUpType, currentPowerupLevel[(int) powerUpType]);
    }

    public int GetPowerUpCost(PowerUpTypes powerUpType) {
      // Returns -1 once the level has reached the total level count.
      if (currentPowerupLevel[(int) powerUpType] < staticData.GetTotalPowerUpLevels()) {
        return staticData.GetPowerUpCost(powerUpType, currentPowerupLevel[(int) powerUpType]);
      }

      return -1;
    }

    public void UpgradePowerUp(PowerUpTypes powerUpType) {
      currentPowerupLevel[(int) powerUpType]++;
      // Saved under the same key Start reads, so the level survives restarts.
      PlayerPrefs.SetInt(string.Format("PowerUp{0}", (int) powerUpType), currentPowerupLevel[(int) powerUpType]);
    }

    public int GetParaglideBoostLength() {
      return staticData.GetParaglideBoostLength();
    }


    private void OnApplicationPause(bool pauseStatus) {
      Debug.Log("OnApplicationPause");
      // pauseStatus false means the app is resuming. Player data is updated only when GameSparks
      // reports an authenticated session.
      if (GameSparksManager.Instance.IsAuthenticated() && !pauseStatus) {
        ConnectionManager.instance.UpdatePlayerData();
      }
    }


    private void OnApplicationQuit() {
      Debug.Log("OnApplicationQuit");
      // Time.time is seconds since startup, so each session adds its own length.
      statisticManager.stats_TimePlayed += Time.time;
      PlayerPrefs.Save();
    }


    private int currentDay;
    private int currentMonth;
    private bool isNewDay;

    /// <summary>
    /// Keys for the achievement targets filled in Start.
    /// </summary>
    private enum AchCons {
      howLongCanThisGoOn_distance,
      whoNeedsCoinsAnyway_distance,
      leprechaun_coins,
      coinsCoinsCoins_coins,
      luckyMe_skipasses,
      iLoveTheSlope_skipasses,
      imNotEvenMad_resurrections,
      PennyPincher_ads
    }

    Dictionary<AchCons, int> achConsDict;

    /// <summary>
    /// Keys for the progress counters compared against those targets.
    /// </summary>
    private enum AchVars {
      distance_withoutCoins,
      coins_total,
      skipasses_total,
      skipasses_total_run,
      skipasses_run_collected
    }

    Dictionary<AchVars, int> achDict;
  }
}
