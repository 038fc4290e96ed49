/*
 * Copies a row's three strings into the cell's Text fields and turns topItemBg on or off, so the
 * highlight from a previous row does not stay on a reused cell.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardCellView : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
{
	public Text rankText;
	public Text usernameText;
	public Text highscoreText;
	public GameObject topItemBg;

	public void SetData(LeaderboardCellData data)
	{
		rankText.text = data.rankText;
		usernameText.text = data.usernameText;
		highscoreText.text = data.highscoreText;

		if(data.playerScore)
		{
			topItemBg.SetActive(true);
		}
		else
		{
			topItemBg.SetActive(false);
		}
	}
}
