/*
 * Fills the statistics panel from StatisticManager when UpdateStats is called, formatting counts
 * with _Cn.BigNumberFormatted. It also starts UpdateTimePlayer, which keeps the time-played label
 * current once a second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PanelLogicStats : MonoBehaviour
{
    public static PanelLogicStats instance;

    [SerializeField]
    Text playCountText;

    [SerializeField]
    Text highestScoreText;

    [SerializeField]
    Text coinsCollectedText;

    [SerializeField]
    Text skipassesCollectedText;

    [SerializeField]
    Text timePlayedText;

    [SerializeField]
    Text totalTravelledText;

    [SerializeField]
    Text favoriteCharacter;

    [SerializeField]
    Text dailyMissionsCompleted;

    private void Awake()
    {
        instance = this;
    }

    public void UpdateStats()
    {
        var stat = InfiniteRunner.Game.StatisticManager.instance;

        playCountText.text = _Cn.BigNumberFormatted(stat.stats_PlayCount, _Cn.digits_10, false);
        // High score and distance are cast to int before formatting, which drops any fraction.
        highestScoreText.text = _Cn.BigNumberFormatted((int)stat.stats_HighScore, _Cn.digits_10, false);
        coinsCollectedText.text = _Cn.BigNumberFormatted(stat.stats_CoinsCollected, _Cn.digits_10, false);
        skipassesCollectedText.text = _Cn.BigNumberFormatted(stat.stats_SkiPassesCollected, _Cn.digits_10, false);
        totalTravelledText.text = _Cn.BigNumberFormatted((int)stat.stats_TotalTravelled, _Cn.digits_10, false);
        favoriteCharacter.text = stat.GetFavoriteCharacter();
        dailyMissionsCompleted.text = _Cn.BigNumberFormatted(stat.stats_DailyMissionsCompleted, _Cn.digits_10, false);

        StartCoroutine(UpdateTimePlayer());
    }

    IEnumerator UpdateTimePlayer()
    {
        while(true)
        {
            // Adds saved playtime to the seconds since the app started: with 3600 saved and
            // Time.time at 125, 3725 s is shown.
            float totalSeconds = PlayerPrefs.GetFloat("stats_TimePlayed") + Time.time;
            timePlayedText.text = _Cn.TransformFloatIntoTime(totalSeconds, true, true);

            yield return new WaitForSeconds(1);
        }
    }
}
