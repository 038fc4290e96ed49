// Stands in for the GameSparks SDK's core types (GameSparks.Core): GS, IGSPlatform, GSData, GSRequestData,
// GSJson, GSTypedResponse and GSEnumerable, with only the members the game's files call. Data is a plain tree of
// string / long / double / bool / null / Dictionary<string, object> / List<object>, read and written with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameSparks.Core
{
    /// <summary>The SDK's connection state. The server is reachable when the device has a network.</summary>
    public static class GS
    {
        public static bool Available { get { return GSServer.Reachable; } }
        public static bool Authenticated { get { return GSServer.Reachable && GSServer.SessionPlayerId != null; } }
        public static IGSPlatform GSPlatform { get; } = new Platform();

        sealed class Platform : IGSPlatform
        {
            public string AuthToken { get { return GSServer.SessionToken ?? string.Empty; } }
        }
    }

    public interface IGSPlatform
    {
        /// <summary>Empty until a request authenticated this session.</summary>
        string AuthToken { get; }
    }

    /// <summary>A JSON object.</summary>
    public class GSData
    {
        readonly IDictionary<string, object> data;

        internal GSData(IDictionary<string, object> data) { this.data = data ?? new Dictionary<string, object>(); }

        public IDictionary<string, object> BaseData { get { return data; } }
        public string JSON { get { return GSJson.To(data); } }

        public bool ContainsKey(string key) { return data.ContainsKey(key); }

        public string GetString(string key) { return Value(key) as string; }

        public long? GetLong(string key)
        {
            object v = Value(key);
            if (v is long l) return l;
            if (v is double d) return (long)d;
            return null;
        }

        public GSData GetGSData(string key)
        {
            return Value(key) is IDictionary<string, object> d ? new GSData(d) : null;
        }

        public List<GSData> GetGSDataList(string key)
        {
            return Value(key) is IList<object> l ? l.OfType<IDictionary<string, object>>().Select(d => new GSData(d)).ToList() : null;
        }

        public override string ToString() { return JSON; }

        object Value(string key) { object v; return data.TryGetValue(key, out v) ? v : null; }
    }

    /// <summary>Data the game puts into a request.</summary>
    public class GSRequestData : GSData
    {
        public GSRequestData(string json) : base(GSJson.From(json) as IDictionary<string, object>) { }
    }

    public static class GSJson
    {
        public static string To(object value)
        {
            return JsonSerializer.Serialize(value);
        }

        /// <summary>Parses JSON into the plain tree GSData holds.</summary>
        internal static object From(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) return Plain(doc.RootElement);
        }

        internal static object Plain(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Plain(p.Value);
                    return d;
                case JsonValueKind.Array: return e.EnumerateArray().Select(Plain).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }

    /// <summary>Base of every response: the answer's JSON, its "error" and "scriptData" parts.</summary>
    public class GSTypedResponse
    {
        protected GSTypedResponse(GSData data) { BaseData = data; }

        public GSData BaseData { get; }
        public bool HasErrors { get { return BaseData.ContainsKey("error"); } }
        public GSData Errors { get { return BaseData.GetGSData("error"); } }
        public GSData ScriptData { get { return BaseData.GetGSData("scriptData"); } }
        public string JSONString { get { return BaseData.JSON; } }
    }

    /// <summary>A list inside a response, read as typed items.</summary>
    public class GSEnumerable<T> : IEnumerable<T>
    {
        readonly List<T> items;

        internal GSEnumerable(List<GSData> list, Func<GSData, T> make)
        {
            items = list == null ? new List<T>() : list.Select(make).ToList();
        }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
