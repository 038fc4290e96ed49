using System.Collections.Generic;
using GameSparks.Api.Messages;

/// <summary>
/// What a found match tells about the real-time session: where to connect and who takes part.
/// </summary>
public class RTSessionInfo
{
    private List<RTPlayer> playerList = new List<RTPlayer>();

    public RTSessionInfo(MatchFoundMessage message)
    {
        foreach (MatchFoundMessage._Participant participant in message.Participants)
        {
            playerList.Add(new RTPlayer(participant.DisplayName, (int)participant.PeerId));
        }
    }

    public List<RTPlayer> GetPlayerList()
    {
        return playerList;
    }

    public class RTPlayer
    {
        public string displayName;
        public int peerId;

        public RTPlayer(string displayName, int peerId)
        {
            this.displayName = displayName;
            this.peerId = peerId;
        }
    }
}
