// Stands in for the GameSparks SDK's requests (GameSparks.Api, GameSparks.Api.Requests): fluent builders whose
// Send(callback) hands the request to the in-process server (GSServer), which answers on a later frame.
// Only the requests and setters the game's files call.
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api
{
    public abstract class GSTypedRequest<TRequest, TResponse> where TRequest : GSTypedRequest<TRequest, TResponse>
    {
        readonly Func<GSData, TResponse> make;
        readonly Dictionary<string, object> data = new Dictionary<string, object>();
        bool durable;

        internal GSTypedRequest(Func<GSData, TResponse> make) { this.make = make; }

        internal TRequest Set(string key, object value) { data[key] = value is GSData d ? d.BaseData : value; return (TRequest)this; }

        /// <summary>A durable request sent while the server cannot be reached is kept and sent when it can.</summary>
        public TRequest SetDurable(bool durable) { this.durable = durable; return (TRequest)this; }

        public void Send(Action<TResponse> callback)
        {
            // The request's data is taken now (as the SDK serialises it), so later changes to it do not count.
            var snapshot = (Dictionary<string, object>)GSJson.From(GSJson.To(data));
            GSServer.Send(GetType().Name, snapshot, durable, answer => { if (callback != null) callback(make(answer)); });
        }
    }
}

namespace GameSparks.Api.Requests
{
    using GameSparks.Api;

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base(d => new AuthenticationResponse(d)) { Set("deviceId", UnityEngine.SystemInfo.deviceUniqueIdentifier); }
    }

    public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
    {
        public RegistrationRequest() : base(d => new RegistrationResponse(d)) { }
        public RegistrationRequest SetDisplayName(string displayName) { return Set("displayName", displayName); }
        public RegistrationRequest SetUserName(string userName) { return Set("userName", userName); }
        public RegistrationRequest SetPassword(string password) { return Set("password", password); }
    }

    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        public AuthenticationRequest() : base(d => new AuthenticationResponse(d)) { }
        public AuthenticationRequest SetUserName(string userName) { return Set("userName", userName); }
        public AuthenticationRequest SetPassword(string password) { return Set("password", password); }
    }

    public class GooglePlayConnectRequest : GSTypedRequest<GooglePlayConnectRequest, AuthenticationResponse>
    {
        public GooglePlayConnectRequest() : base(d => new AuthenticationResponse(d)) { Set("deviceId", UnityEngine.SystemInfo.deviceUniqueIdentifier); }
        public GooglePlayConnectRequest SetCode(string code) { return Set("code", code); }
        public GooglePlayConnectRequest SetRedirectUri(string redirectUri) { return Set("redirectUri", redirectUri); }
        public GooglePlayConnectRequest SetDisplayName(string displayName) { return Set("displayName", displayName); }
        public GooglePlayConnectRequest SetErrorOnSwitch(bool errorOnSwitch) { return Set("errorOnSwitch", errorOnSwitch); }
        public GooglePlayConnectRequest SetSwitchIfPossible(bool switchIfPossible) { return Set("switchIfPossible", switchIfPossible); }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        public AccountDetailsRequest() : base(d => new AccountDetailsResponse(d)) { }
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest() : base(d => new ChangeUserDetailsResponse(d)) { }
        public ChangeUserDetailsRequest SetDisplayName(string displayName) { return Set("displayName", displayName); }
    }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base(d => new LogEventResponse(d)) { }
        public LogEventRequest SetEventKey(string eventKey) { return Set("eventKey", eventKey); }
        public LogEventRequest SetEventAttribute(string name, string value) { return Set(name, value); }
        public LogEventRequest SetEventAttribute(string name, long value) { return Set(name, value); }
        public LogEventRequest SetEventAttribute(string name, GSData value) { return Set(name, value); }
    }

    public class BuyVirtualGoodsRequest : GSTypedRequest<BuyVirtualGoodsRequest, BuyVirtualGoodResponse>
    {
        public BuyVirtualGoodsRequest() : base(d => new BuyVirtualGoodResponse(d)) { }
        public BuyVirtualGoodsRequest SetShortCode(string shortCode) { return Set("shortCode", shortCode); }
        public BuyVirtualGoodsRequest SetCurrencyType(long currencyType) { return Set("currencyType", currencyType); }
        public BuyVirtualGoodsRequest SetQuantity(long quantity) { return Set("quantity", quantity); }
    }

    public class ListVirtualGoodsRequest : GSTypedRequest<ListVirtualGoodsRequest, ListVirtualGoodsResponse>
    {
        public ListVirtualGoodsRequest() : base(d => new ListVirtualGoodsResponse(d)) { }
        public ListVirtualGoodsRequest SetIncludeDisabled(bool includeDisabled) { return Set("includeDisabled", includeDisabled); }
        public ListVirtualGoodsRequest SetTags(List<string> tags) { return Set("tags", tags); }
    }

    public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
    {
        public LeaderboardDataRequest() : base(d => new LeaderboardDataResponse(d)) { }
        public LeaderboardDataRequest SetLeaderboardShortCode(string shortCode) { return Set("leaderboardShortCode", shortCode); }
        public LeaderboardDataRequest SetEntryCount(long entryCount) { return Set("entryCount", entryCount); }
    }

    public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
    {
        public AroundMeLeaderboardRequest() : base(d => new AroundMeLeaderboardResponse(d)) { }
        public AroundMeLeaderboardRequest SetLeaderboardShortCode(string shortCode) { return Set("leaderboardShortCode", shortCode); }
        public AroundMeLeaderboardRequest SetEntryCount(long entryCount) { return Set("entryCount", entryCount); }
        public AroundMeLeaderboardRequest SetIncludeFirst(long includeFirst) { return Set("includeFirst", includeFirst); }
    }

    public class LeaderboardsEntriesRequest : GSTypedRequest<LeaderboardsEntriesRequest, LeaderboardsEntriesResponse>
    {
        public LeaderboardsEntriesRequest() : base(d => new LeaderboardsEntriesResponse(d)) { }
        public LeaderboardsEntriesRequest SetLeaderboards(List<string> leaderboards) { return Set("leaderboards", leaderboards); }
    }

    public class MatchmakingRequest : GSTypedRequest<MatchmakingRequest, MatchmakingResponse>
    {
        public MatchmakingRequest() : base(d => new MatchmakingResponse(d)) { }
        public MatchmakingRequest SetMatchShortCode(string matchShortCode) { return Set("matchShortCode", matchShortCode); }
        public MatchmakingRequest SetSkill(long skill) { return Set("skill", skill); }
    }

    public class FindPendingMatchesRequest : GSTypedRequest<FindPendingMatchesRequest, FindPendingMatchesResponse>
    {
        public FindPendingMatchesRequest() : base(d => new FindPendingMatchesResponse(d)) { }
        public FindPendingMatchesRequest SetMatchShortCode(string matchShortCode) { return Set("matchShortCode", matchShortCode); }
    }
}
