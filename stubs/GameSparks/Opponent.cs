// Stands in for a second player's phone in a multiplayer race (not a GameSparks type), through the seam of
// RT.cs: on the host's `opponent join` it looks for a race with the players already looking for one (Matchmaker), joins
// the match's real-time session as a peer (RTPeer) and answers the start handshake as the game's packet handlers read it:
//  - MatchReady(101)                 -> OnPlayerConnect(100) {1 model, 2 board} to the server;
//  - OnPlayerConnect(100) {1 peer}   -> once it has every participant's rider, MatchStart(102) to the server;
//  - SendTrack(10) from the manager  -> SyncClock(110) {1 its Unix ms} to the server (it is never the manager: it
//                                       joins a race someone else is already looking for);
//  - SyncClock(110) from the server  -> SyncedClock(111) to the server.
// It acts a second after each thing it hears (another phone, over a network). It does not ride: it sends no moves and
// never finishes. `opponent leave` disconnects it (StandInOpponent.Leave).
using System;
using System.IO;
using System.Linq;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.RT
{
    public static class StandInOpponent
    {
        const string ShortCode = "test_game";
        const float Lag = 1f;
        // Anuk on the Hell board.
        const int Model = 1, Board = 1;

        static Phone phone;

        /// <summary>Joins the race players are looking for now; false when nobody is looking or it is already in one.</summary>
        public static bool Join()
        {
            var waiting = Matchmaker.Waiting(ShortCode);
            if (phone != null || waiting.Count == 0) return false;
            phone = new Phone();
            Matchmaker.Enter(new MatchSeeker
            {
                PlayerId = "opponent-" + Guid.NewGuid().ToString("N").Substring(0, 8), DisplayName = "Opponent", ShortCode = ShortCode,
                // Among equal skills the players already waiting come first, so one of them manages the race.
                Skill = waiting.Max(w => w.Skill),
                Online = () => true,
                Found = phone.Found,
                NotFound = d => phone = null
            });
            return true;
        }

        /// <summary>Leaves the race; false when it is in none.</summary>
        public static bool Leave()
        {
            if (phone == null) return false;
            phone.Leave();
            phone = null;
            return true;
        }

        /// <summary>The bytes of the last track the manager sent it.</summary>
        internal static byte[] Track { get { return phone == null ? null : phone.Track; } }

        sealed class Phone : RTPeer
        {
            RTSession session;
            int peerId, participants;
            bool left;
            readonly System.Collections.Generic.HashSet<int> riders = new System.Collections.Generic.HashSet<int>();
            internal byte[] Track;

            internal void Found(GSData match)
            {
                Later(() =>
                {
                    string token = match.GetString("accessToken");
                    participants = match.GetGSDataList("participants").Count;
                    session = RTSession.Find(token);
                    if (session != null) peerId = session.Join(token, this);
                });
            }

            internal void Leave()
            {
                left = true;
                if (session != null) session.Leave(peerId);
                session = null;
            }

            internal override void PlayerConnected(int peerId) { }
            internal override void PlayerDisconnected(int peerId) { }

            internal override void Packet(RTPacket packet)
            {
                Later(() =>
                {
                    switch (packet.OpCode)
                    {
                        case 101:
                            Send(100, RTData.Get().SetInt(1, Model).SetInt(2, Board));
                            break;
                        case 100:
                            riders.Add(packet.Data.GetInt(1).Value);
                            if (riders.Count >= participants) Send(102, null);
                            break;
                        case 10:
                            using (MemoryStream ms = new MemoryStream()) { packet.Stream.CopyTo(ms); Track = ms.ToArray(); }
                            Send(110, RTData.Get().SetLong(1, (long)(DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds));
                            break;
                        case 110:
                            Send(111, null);
                            break;
                    }
                });
            }

            void Send(int opCode, RTData data)
            {
                session.SendFromPeer(peerId, opCode, data, null, new[] { 0 });
            }

            /// <summary>A second later, while it has not left.</summary>
            void Later(Action action)
            {
                Engine.Post(() => { if (!left) action(); }, Lag);
            }
        }
    }
}
