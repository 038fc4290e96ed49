/*
 * Holds one leaderboard row; playerScore marks the row to be highlighted.
 */
using UnityEngine;

public class LeaderboardCellData
{
	public string rankText;
	public string usernameText;
	public string highscoreText;

	public bool playerScore;
}
