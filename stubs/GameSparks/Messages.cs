// Stands in for the GameSparks SDK's messages (GameSparks.Api.Messages): what the in-process server pushes
// to the game (a match found / not found, a new high score), raised through each type's static Listener
// on a later frame. Only the messages and members the game's files use.
using System;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    public class MatchFoundMessage : GSData
    {
        public static Action<MatchFoundMessage> Listener;

        internal MatchFoundMessage(GSData data) : base(data.BaseData) { }

        public string MatchId { get { return GetString("matchId"); } }
        public string Host { get { return GetString("host"); } }
        public long? Port { get { return GetLong("port"); } }
        /// <summary>This player's ticket for the real-time session (it tells the session who connects).</summary>
        internal string AccessToken { get { return GetString("accessToken"); } }
        public GSEnumerable<_Participant> Participants { get { return new GSEnumerable<_Participant>(GetGSDataList("participants"), d => new _Participant(d)); } }

        public class _Participant : GSData
        {
            internal _Participant(GSData data) : base(data.BaseData) { }
            public string DisplayName { get { return GetString("displayName"); } }
            public int? PeerId { get { return (int?)GetLong("peerId"); } }
        }
    }

    public class MatchNotFoundMessage : GSData
    {
        public static Action<MatchNotFoundMessage> Listener;
        internal MatchNotFoundMessage(GSData data) : base(data.BaseData) { }
    }

    public class NewHighScoreMessage : GSData
    {
        public static Action<NewHighScoreMessage> Listener;
        internal NewHighScoreMessage(GSData data) : base(data.BaseData) { }
        public string LeaderboardName { get { return GetString("leaderboardName"); } }
    }
}
