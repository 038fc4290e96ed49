// Stands in for the GameSparks real-time SDK (GameSparks.RT: GameSparksRT.DeliveryIntent, RTData, RTVector, RTPacket;
// the global MonoBehaviour GameSparksRTUnity) and for the real-time server running the match's server script, in
// this process. Only the members the game's files call.
//
// Protocol (the server is peer 0; read from GameSparksManager.OnPacketReceived / Server_Send_* / SERVER_Send_*,
// RPC_ACTION and GameManager's GSM_* and CalculateTimeDelta_StartOfGame):
//  - A packet sent with no target peers goes to every other connected peer of the match; with targets, to those
//    peers; target 0 is the server script (not relayed). Packets arrive on a later frame, in send order; no delivery
//    intent loses packets. SendBytes payloads arrive as RTPacket.Stream, SendData ones as RTPacket.Data.
//  - Once every participant of the match has connected, the server sends MatchReady(101), no data, to all peers.
//  - OnPlayerConnect(100) {1 model, 2 board} from a peer to the server -> the server sends OnPlayerConnect(100)
//    {1 that peer's id, 2 model, 3 board} to every peer, the sender too (each peer adds every rider, its own included).
//  - MatchStart(102) from a peer to the server (sent when it has every participant's rider) -> once every connected
//    peer has sent it, the server sends MatchStart(102) to all peers, once per match.
//  - SyncClock(110) {1 the peer's Unix ms} from a peer -> the server answers that peer SyncClock(110)
//    {1 the peer's time sent back, 2 the server's Unix ms}; the peer works out its latency and sends SyncedClock(111).
//  - SyncedClock(111) from a peer -> once every connected peer has sent it, the server sends SyncedClock(111) to all
//    peers (everyone has synced its clock).
//  - A peer that disconnects is reported to the others (onPlayerDisconnect) and no longer waited for.
// Seam for a stand-in opponent device (Opponent.cs): subclass RTPeer, wait for a match with
// Matchmaker.Enter(new MatchSeeker{...}), RTSession.Find(accessToken).Join(accessToken, peer), answer MatchReady /
// MatchStart / SyncClock / SyncedClock through session.SendFromPeer like a game would, and session.Leave(peerId) on a command.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.RT
{
    public static class GameSparksRT
    {
        public enum DeliveryIntent { RELIABLE, UNRELIABLE, UNRELIABLE_SEQUENCED }
    }

    public struct RTVector
    {
        public float? x, y, z, w;
        public RTVector(float x, float y) { this.x = x; this.y = y; z = null; w = null; }
        public RTVector(float x, float y, float z) : this(x, y) { this.z = z; }
        public RTVector(float x, float y, float z, float w) : this(x, y, z) { this.w = w; }
    }

    /// <summary>A packet's keyed values. Get() inside using(...); the sender's copy is taken at send time.</summary>
    public class RTData : IDisposable
    {
        readonly Dictionary<uint, object> values = new Dictionary<uint, object>();

        public static RTData Get() { return new RTData(); }

        public RTData SetInt(uint index, int value) { return Put(index, value); }
        public RTData SetLong(uint index, long value) { return Put(index, value); }
        public RTData SetFloat(uint index, float value) { return Put(index, value); }
        public RTData SetRTVector(uint index, RTVector value) { return Put(index, value); }

        public int? GetInt(uint index) { object v = Value(index); return v is int i ? i : v is long l ? (int?)l : null; }
        public long? GetLong(uint index) { object v = Value(index); return v is long l ? l : v is int i ? i : (long?)null; }
        public float? GetFloat(uint index) { return Value(index) is float f ? f : (float?)null; }
        public string GetString(uint index) { return Value(index) as string; }
        public RTVector? GetRTVector(uint index) { return Value(index) is RTVector v ? v : (RTVector?)null; }

        public void Dispose() { values.Clear(); }

        internal RTData Copy()
        {
            RTData copy = new RTData();
            foreach (var kv in values) copy.values[kv.Key] = kv.Value;
            return copy;
        }

        /// <summary>Bytes on the wire: a key byte and the value per entry.</summary>
        internal int Size
        {
            get
            {
                return values.Values.Sum(v => 1 + (v is int || v is float ? 4 : v is long ? 8 : v is string s ? 2 + System.Text.Encoding.UTF8.GetByteCount(s)
                    : v is RTVector r ? 1 + 4 * ((r.x.HasValue ? 1 : 0) + (r.y.HasValue ? 1 : 0) + (r.z.HasValue ? 1 : 0) + (r.w.HasValue ? 1 : 0)) : 0));
            }
        }

        RTData Put(uint index, object value) { values[index] = value; return this; }
        object Value(uint index) { object v; return values.TryGetValue(index, out v) ? v : null; }
    }

    public class RTPacket
    {
        internal RTPacket(int opCode, int sender, RTData data, byte[] bytes)
        {
            OpCode = opCode;
            Sender = sender;
            Data = data;
            Stream = bytes == null ? null : new MemoryStream(bytes, false);
        }

        public int OpCode { get; }
        public int Sender { get; }
        public RTData Data { get; }
        public Stream Stream { get; }
    }

    /// <summary>One device's end of a match session: the game's GameSparksRTUnity, or later a stand-in opponent.</summary>
    internal abstract class RTPeer
    {
        internal abstract void PlayerConnected(int peerId);
        internal abstract void PlayerDisconnected(int peerId);
        internal abstract void Packet(RTPacket packet);
    }

    /// <summary>A match's real-time session: its peers, the relay and the server script.</summary>
    internal sealed class RTSession
    {
        const int PacketHeader = 4;
        static readonly Dictionary<string, RTSession> sessions = new Dictionary<string, RTSession>();   // access token -> session

        readonly List<string> tickets;   // access token of peer i + 1
        readonly Dictionary<int, RTPeer> peers = new Dictionary<int, RTPeer>();
        readonly HashSet<int> started = new HashSet<int>(), synced = new HashSet<int>();
        bool readySent, startSent, syncedSent;

        RTSession(List<string> tickets) { this.tickets = tickets; }

        internal static void Open(List<string> tickets)
        {
            RTSession s = new RTSession(tickets);
            foreach (string t in tickets) sessions[t] = s;
        }

        internal static RTSession Find(string accessToken)
        {
            RTSession s;
            return accessToken != null && sessions.TryGetValue(accessToken, out s) ? s : null;
        }

        /// <summary>Connects the holder of this ticket; returns its peer id.</summary>
        internal int Join(string accessToken, RTPeer peer)
        {
            int id = tickets.IndexOf(accessToken) + 1;
            peers[id] = peer;
            foreach (var other in peers.Where(p => p.Key != id).ToList())
            {
                Later(other.Value, p => p.PlayerConnected(id));
                Later(peer, p => p.PlayerConnected(other.Key));
            }
            if (!readySent && peers.Count == tickets.Count)
            {
                readySent = true;
                ToAll((int)Op.MatchReady, null);
            }
            return id;
        }

        internal void Leave(int peerId)
        {
            if (!peers.Remove(peerId)) return;
            foreach (RTPeer other in peers.Values) Later(other, p => p.PlayerDisconnected(peerId));
            if (peers.Count == 0) foreach (string t in tickets) sessions.Remove(t);
            else Check();
        }

        /// <summary>A packet from a peer; returns its size.</summary>
        internal int SendFromPeer(int sender, int opCode, RTData data, byte[] bytes, int[] targets)
        {
            IEnumerable<int> to = targets == null || targets.Length == 0 ? peers.Keys.Where(k => k != sender).ToList() : targets.Distinct();
            foreach (int target in to)
            {
                if (target == 0) Script(sender, opCode, data);
                else if (peers.ContainsKey(target)) Deliver(target, opCode, sender, data, bytes);
            }
            return PacketHeader + (bytes != null ? bytes.Length : data != null ? data.Size : 0);
        }

        enum Op { OnPlayerConnect = 100, MatchReady = 101, MatchStart = 102, SyncClock = 110, SyncedClock = 111 }

        /// <summary>The match's server script: its part of the game's protocol (see the top of this file).</summary>
        void Script(int sender, int opCode, RTData data)
        {
            switch ((Op)opCode)
            {
                case Op.OnPlayerConnect:
                    if (data == null) return;
                    RTData rider = RTData.Get().SetInt(1, sender);
                    if (data.GetInt(1).HasValue) rider.SetInt(2, data.GetInt(1).Value);
                    if (data.GetInt(2).HasValue) rider.SetInt(3, data.GetInt(2).Value);
                    ToAll(opCode, rider);
                    break;
                case Op.MatchStart:
                    started.Add(sender);
                    Check();
                    break;
                case Op.SyncClock:
                    long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                    RTData clock = RTData.Get().SetLong(2, now);
                    if (data != null && data.GetLong(1).HasValue) clock.SetLong(1, data.GetLong(1).Value);
                    Deliver(sender, opCode, 0, clock, null);
                    break;
                case Op.SyncedClock:
                    synced.Add(sender);
                    Check();
                    break;
            }
        }

        void Check()
        {
            if (readySent && !startSent && peers.Keys.All(started.Contains)) { startSent = true; ToAll((int)Op.MatchStart, null); }
            if (startSent && !syncedSent && peers.Keys.All(synced.Contains)) { syncedSent = true; ToAll((int)Op.SyncedClock, null); }
        }

        void ToAll(int opCode, RTData data)
        {
            foreach (int id in peers.Keys.ToList()) Deliver(id, opCode, 0, data, null);
        }

        void Deliver(int peerId, int opCode, int sender, RTData data, byte[] bytes)
        {
            RTPacket packet = new RTPacket(opCode, sender, data == null ? null : data.Copy(), bytes);
            Later(peers[peerId], p => p.Packet(packet));
        }

        /// <summary>Runs on a later frame if the peer is still in the session.</summary>
        void Later(RTPeer peer, Action<RTPeer> action)
        {
            Engine.Post(() => { if (peers.Values.Contains(peer)) action(peer); });
        }
    }
}

/// <summary>The game's connection to a match's real-time session.</summary>
public class GameSparksRTUnity : MonoBehaviour
{
    MatchFoundMessage match;
    Action<int> onPlayerConnect, onPlayerDisconnect;
    Action<bool> onReady;
    Action<GameSparks.RT.RTPacket> onPacket;
    GameSparks.RT.RTSession session;
    Peer peer;

    public int? PeerId { get; private set; }
    public bool Ready { get; private set; }

    public void Configure(MatchFoundMessage message, Action<int> onPlayerConnect, Action<int> onPlayerDisconnect, Action<bool> onReady, Action<GameSparks.RT.RTPacket> onPacket)
    {
        match = message;
        this.onPlayerConnect = onPlayerConnect;
        this.onPlayerDisconnect = onPlayerDisconnect;
        this.onReady = onReady;
        this.onPacket = onPacket;
    }

    /// <summary>Connects on a later frame (not while the device is offline); then Ready, PeerId and onReady(true).</summary>
    public void Connect()
    {
        Engine.Post(() =>
        {
            GameSparks.RT.RTSession s = match == null ? null : GameSparks.RT.RTSession.Find(match.AccessToken);
            if (session != null || s == null || !GSServer.Reachable) return;
            session = s;
            peer = new Peer(this);
            PeerId = s.Join(match.AccessToken, peer);
            Ready = true;
            if (onReady != null) onReady(true);
        });
    }

    public void Disconnect()
    {
        if (session == null) return;
        session.Leave(PeerId.Value);
        session = null;
        peer = null;
        PeerId = null;
        Ready = false;
        if (onReady != null) onReady(false);
    }

    /// <summary>Returns the packet's size; 0 when not connected or offline (nothing is sent).</summary>
    public int SendData(int opCode, GameSparks.RT.GameSparksRT.DeliveryIntent intent, GameSparks.RT.RTData data, int[] targetPlayers)
    {
        if (session == null || !GSServer.Reachable) return 0;
        return session.SendFromPeer(PeerId.Value, opCode, data, null, targetPlayers);
    }

    public int SendBytes(int opCode, GameSparks.RT.GameSparksRT.DeliveryIntent intent, ArraySegment<byte> data, int[] targetPlayers)
    {
        if (session == null || !GSServer.Reachable) return 0;
        return session.SendFromPeer(PeerId.Value, opCode, null, data.ToArray(), targetPlayers);
    }

    sealed class Peer : GameSparks.RT.RTPeer
    {
        readonly GameSparksRTUnity owner;
        public Peer(GameSparksRTUnity owner) { this.owner = owner; }
        bool Live { get { return owner.peer == this && GSServer.Reachable; } }
        internal override void PlayerConnected(int peerId) { if (Live && owner.onPlayerConnect != null) owner.onPlayerConnect(peerId); }
        internal override void PlayerDisconnected(int peerId) { if (Live && owner.onPlayerDisconnect != null) owner.onPlayerDisconnect(peerId); }
        internal override void Packet(GameSparks.RT.RTPacket packet) { if (Live && owner.onPacket != null) owner.onPacket(packet); }
    }
}
