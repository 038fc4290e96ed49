// Stands in for the GameSparks SDK's responses (GameSparks.Api.Responses): typed views over the JSON the
// in-process server (GSServer) answers with. Only the responses and members the game's files read.
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSTypedResponse
    {
        internal AuthenticationResponse(GSData data) : base(data) { }

        /// <summary>The other player's summary, sent with an ACCOUNT_SWITCH refusal.</summary>
        public _Player SwitchSummary { get { GSData d = BaseData.GetGSData("switchSummary"); return d == null ? null : new _Player(d); } }

        public class _Player : GSData
        {
            internal _Player(GSData data) : base(data.BaseData) { }
            public string DisplayName { get { return GetString("displayName"); } }
            public GSData ScriptData { get { return GetGSData("scriptData"); } }
        }
    }

    public class RegistrationResponse : GSTypedResponse
    {
        internal RegistrationResponse(GSData data) : base(data) { }
        public bool? NewPlayer { get { return BaseData.BaseData.TryGetValue("newPlayer", out object v) ? v as bool? : null; } }
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        internal AccountDetailsResponse(GSData data) : base(data) { }

        public string DisplayName { get { return BaseData.GetString("displayName"); } }
        public long? Currency1 { get { return BaseData.GetLong("currency1"); } }
        public long? Currency2 { get { return BaseData.GetLong("currency2"); } }
        public long? Currency6 { get { return BaseData.GetLong("currency6"); } }
        /// <summary>Short code -> count owned.</summary>
        public GSData VirtualGoods { get { return BaseData.GetGSData("virtualGoods"); } }
        public List<string> Achievements
        {
            get { return BaseData.BaseData.TryGetValue("achievements", out object v) && v is IList<object> l ? l.OfType<string>().ToList() : null; }
        }
    }

    public class ChangeUserDetailsResponse : GSTypedResponse
    {
        internal ChangeUserDetailsResponse(GSData data) : base(data) { }
    }

    public class LogEventResponse : GSTypedResponse
    {
        internal LogEventResponse(GSData data) : base(data) { }
    }

    public class BuyVirtualGoodResponse : GSTypedResponse
    {
        internal BuyVirtualGoodResponse(GSData data) : base(data) { }
        public GSEnumerable<_Boughtitem> BoughtItems { get { return new GSEnumerable<_Boughtitem>(BaseData.GetGSDataList("boughtItems"), d => new _Boughtitem(d)); } }

        public class _Boughtitem : GSData
        {
            internal _Boughtitem(GSData data) : base(data.BaseData) { }
        }
    }

    public class ListVirtualGoodsResponse : GSTypedResponse
    {
        internal ListVirtualGoodsResponse(GSData data) : base(data) { }
        public GSEnumerable<_VirtualGood> VirtualGoods { get { return new GSEnumerable<_VirtualGood>(BaseData.GetGSDataList("virtualGoods"), d => new _VirtualGood(d)); } }

        public class _VirtualGood : GSData
        {
            internal _VirtualGood(GSData data) : base(data.BaseData) { }
            public string Name { get { return GetString("name"); } }
            public string ShortCode { get { return GetString("shortCode"); } }
            public string JSONString { get { return JSON; } }
        }
    }

    public class LeaderboardDataResponse : GSTypedResponse
    {
        internal LeaderboardDataResponse(GSData data) : base(data) { }
        public GSEnumerable<_LeaderboardData> Data { get { return Entries("data"); } }

        internal GSEnumerable<_LeaderboardData> Entries(string key)
        {
            return new GSEnumerable<_LeaderboardData>(BaseData.GetGSDataList(key), d => new _LeaderboardData(d));
        }

        /// <summary>One row: userId, userName, rank and the scores (SCORE) as JSON.</summary>
        public class _LeaderboardData : GSData
        {
            internal _LeaderboardData(GSData data) : base(data.BaseData) { }
            public long? Rank { get { return GetLong("rank"); } }
            public string UserId { get { return GetString("userId"); } }
            public string UserName { get { return GetString("userName"); } }
            public IDictionary<string, object> JSONData { get { return BaseData; } }
        }
    }

    /// <summary>Data holds the rows around the player, First the top of the board.</summary>
    public class AroundMeLeaderboardResponse : LeaderboardDataResponse
    {
        internal AroundMeLeaderboardResponse(GSData data) : base(data) { }
        public GSEnumerable<_LeaderboardData> First { get { return Entries("first"); } }
    }

    public class LeaderboardsEntriesResponse : GSTypedResponse
    {
        internal LeaderboardsEntriesResponse(GSData data) : base(data) { }
    }

    public class MatchmakingResponse : GSTypedResponse
    {
        internal MatchmakingResponse(GSData data) : base(data) { }
    }

    public class FindPendingMatchesResponse : GSTypedResponse
    {
        internal FindPendingMatchesResponse(GSData data) : base(data) { }
    }
}
