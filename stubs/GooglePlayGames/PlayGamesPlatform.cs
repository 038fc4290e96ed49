// Stands in for the Google Play Games plugin: GooglePlayGames.PlayGamesPlatform and
// GooglePlayGames.BasicApi.PlayGamesClientConfiguration(+Builder), a sign-in stand-in. It signs in the Play account
// the host names in PlayGamesPlatform.DeviceAccount (null/empty, or no network: sign-in fails); its server auth
// codes name that account (ServerAuthCode), so the GameSparks stand-in's GooglePlayConnectRequest can tell which
// Play account connects. Only the members the game's files call.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        internal bool RequestsServerAuthCode;

        public class Builder
        {
            bool serverAuthCode;

            public Builder RequestServerAuthCode(bool forceRefresh) { serverAuthCode = true; return this; }
            public Builder RequestIdToken() { return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { RequestsServerAuthCode = serverAuthCode }; }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        /// <summary>The Play account signed in on this device (set by the host); null or empty: none.</summary>
        public static string DeviceAccount;

        static PlayGamesPlatform instance;
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();
        string account, code;

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Instance.config = configuration; }

        public static PlayGamesPlatform Activate() { return Instance; }

        /// <summary>Answers on a later frame: true when the device's Play account signed in.</summary>
        public void Authenticate(Action<bool> callback)
        {
            Engine.Post(() =>
            {
                SignIn();
                if (callback != null) callback(account != null);
            });
        }

        /// <summary>The code of this sign-in, when the configuration asked for one.</summary>
        public string GetServerAuthCode() { return config.RequestsServerAuthCode ? code : null; }

        public void GetAnotherServerAuthCode(bool reAuthenticateIfNeeded, Action<string> callback)
        {
            Engine.Post(() =>
            {
                if (account == null && reAuthenticateIfNeeded) SignIn();
                if (account != null) code = ServerAuthCode.Make(account);
                if (callback != null) callback(account == null ? null : code);
            });
        }

        public void SignOut() { account = null; code = null; }

        void SignIn()
        {
            bool can = !string.IsNullOrEmpty(DeviceAccount) && Application.internetReachability != NetworkReachability.NotReachable;
            account = can ? DeviceAccount : null;
            code = can ? ServerAuthCode.Make(account) : null;
        }
    }

    /// <summary>A server auth code: "play-auth:&lt;nonce&gt;:&lt;Play account&gt;".</summary>
    internal static class ServerAuthCode
    {
        const string Prefix = "play-auth:";

        internal static string Make(string account) { return Prefix + Guid.NewGuid().ToString("N") + ":" + account; }

        /// <summary>The Play account a code was made for; null for anything else.</summary>
        internal static string Account(string code)
        {
            if (code == null || !code.StartsWith(Prefix)) return null;
            int colon = code.IndexOf(':', Prefix.Length);
            return colon < 0 || colon == code.Length - 1 ? null : code.Substring(colon + 1);
        }
    }
}
