// Stands in for the GameSparks backend's matchmaking (not a GameSparks SDK type): players who ask for a match
// short code wait together for a short window; then the ones still online are put into matches of up to
// MaxPlayers (closest skills together; one waiting player makes a match alone), each match gets a real-time
// session (GameSparks.RT.RTSession) and every player its MatchFoundMessage; a player whose device went offline
// while waiting gets MatchNotFoundMessage. A seeker is anyone who waits: the game's own device (GSServer) or
// the stand-in opponent's device (Opponent.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.RT;
using UnityEngine;

namespace GameSparks.Core
{
    internal sealed class MatchSeeker
    {
        public string PlayerId, DisplayName, ShortCode;
        public long Skill;
        public Func<bool> Online;
        public Action<GSData> Found, NotFound;
    }

    internal static class Matchmaker
    {
        internal const float WindowSeconds = 1f;
        internal const int MaxPlayers = 3;

        static readonly List<MatchSeeker> waiting = new List<MatchSeeker>();
        static readonly Dictionary<string, string> windows = new Dictionary<string, string>();   // short code -> pending match id
        static int matches;

        internal static void Enter(MatchSeeker seeker)
        {
            int i = waiting.FindIndex(w => w.PlayerId == seeker.PlayerId && w.ShortCode == seeker.ShortCode);
            if (i >= 0) { waiting[i] = seeker; return; }
            waiting.Add(seeker);
            if (windows.ContainsKey(seeker.ShortCode)) return;
            windows[seeker.ShortCode] = Guid.NewGuid().ToString("N");
            Engine.Post(() => Form(seeker.ShortCode), WindowSeconds);
        }

        /// <summary>The seekers waiting for a match of this short code now.</summary>
        internal static List<MatchSeeker> Waiting(string shortCode)
        {
            return waiting.Where(w => w.ShortCode == shortCode).ToList();
        }

        /// <summary>The window the player waits in, as pending match details; null when the player is not waiting.</summary>
        internal static Dictionary<string, object> Pending(string shortCode, string playerId)
        {
            List<MatchSeeker> group = Waiting(shortCode);
            if (!group.Any(w => w.PlayerId == playerId)) return null;
            return new Dictionary<string, object> {
                { "id", windows[shortCode] }, { "matchShortCode", shortCode },
                { "matchedPlayers", group.Select(w => (object)new Dictionary<string, object> { { "playerId", w.PlayerId }, { "skill", w.Skill } }).ToList() } };
        }

        static void Form(string shortCode)
        {
            windows.Remove(shortCode);
            List<MatchSeeker> group = Waiting(shortCode);
            waiting.RemoveAll(group.Contains);
            foreach (MatchSeeker lost in group.Where(w => !w.Online()))
                lost.NotFound(new GSData(new Dictionary<string, object> { { "matchShortCode", shortCode } }));
            List<MatchSeeker> online = group.Where(w => w.Online()).OrderBy(w => w.Skill).ToList();
            for (int i = 0; i < online.Count; i += MaxPlayers) Make(shortCode, online.Skip(i).Take(MaxPlayers).ToList());
        }

        static void Make(string shortCode, List<MatchSeeker> players)
        {
            string matchId = Guid.NewGuid().ToString("N");
            long port = 5000 + ++matches;
            var participants = players.Select((p, i) => (object)new Dictionary<string, object> {
                { "id", p.PlayerId }, { "displayName", p.DisplayName }, { "peerId", (long)(i + 1) } }).ToList();
            var tickets = players.Select(p => Guid.NewGuid().ToString("N")).ToList();
            RTSession.Open(tickets);
            for (int i = 0; i < players.Count; i++)
            {
                var message = new Dictionary<string, object> {
                    { "matchId", matchId }, { "matchShortCode", shortCode }, { "host", "localhost" }, { "port", port },
                    { "accessToken", tickets[i] }, { "participants", participants } };
                MatchSeeker seeker = players[i];
                Engine.Post(() => seeker.Found(new GSData(message)));
            }
        }
    }
}
