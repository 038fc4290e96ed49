/*
 * Fills the Text on the same GameObject with the high score, the last score or a random start
 * string, depending on dataType. The text is refreshed on each enable and again whenever
 * ConnectionManager raises AccountDetailsSucceededEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using InfiniteRunner;
using InfiniteRunner.Game;

/// <summary>
/// Stores data from the StatisticsManager (which is accessed) into a Text typed components
/// </summary>
public class GetDataForUI : MonoBehaviour {
	[SerializeField]
	private DataType dataType;

	private Text targetText;
    
    public enum DataType {
		Highscore,
		LastScore,
        StartText
	}

    private void Awake() {
		targetText = GetComponent<Text>();
        // The handler subscribes in Awake and unsubscribes only in OnDestroy, so a disabled object
        // still refreshes when the event fires.
        ConnectionManager.AccountDetailsSucceededEvent += OnEnable;
    }

    private void OnDestroy() {
        ConnectionManager.AccountDetailsSucceededEvent -= OnEnable;
    }

    private void OnEnable() {
        StatisticManager stats = StatisticManager.instance;
        if (stats == null) {
	        Debug.LogError("Highscore in menu couldn't be loaded because StatisticManager not yet initialized");
	        return;
        }
        if (targetText == null) {
	        Debug.LogError("Highscore in menu couldn't be loaded because its text object not yet initialized");
	        return;
        }
        
        switch (dataType) {
	        case DataType.Highscore:
		        targetText.text = _Cn.BigNumberFormatted((int)stats.stats_HighScore);
		        break;
	        case DataType.LastScore:
		        targetText.text = _Cn.BigNumberFormatted((int)stats.stats_LastScore);
		        break;
	        case DataType.StartText:
		        //Sets random startString on game startup
                targetText.text = _Cn.startStrings[UnityEngine.Random.Range(0, _Cn.startStrings.Length)];
		        break;
		}
    }
}
