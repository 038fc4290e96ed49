using System.Collections.Generic;
using System.Text;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// One entry of a FindPendingMatches answer: the match waiting to be filled and the players
/// already in it, for the log.
/// </summary>
public class PendingMatchDetails
{
    private string id;
    private string matchShortCode;
    private List<string> playerIds = new List<string>();

    public PendingMatchDetails(GSData data)
    {
        id = data.GetString("id");
        matchShortCode = data.GetString("matchShortCode");

        List<GSData> players = data.GetGSDataList("matchedPlayers");
        if (players != null)
        {
            foreach (GSData player in players)
            {
                playerIds.Add(player.GetString("playerId"));
            }
        }
    }

    public void Print()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("Pending Match...");
        sb.AppendLine("MatchId:" + id);
        sb.AppendLine("Match ShortCode:" + matchShortCode);
        sb.AppendLine("Players:" + playerIds.Count);
        foreach (string playerId in playerIds)
        {
            sb.AppendLine("Player:" + playerId);
        }
        Debug.Log(sb.ToString());
    }
}
