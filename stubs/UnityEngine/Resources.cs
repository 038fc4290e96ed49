// Stand-in for part of the Unity engine: Resources.Load of text assets (files copied to the output's
// Resources/ folder), TextAsset, and JsonUtility.FromJson with Unity's rules (public and [SerializeField]
// fields; arrays, List<T>, nested [Serializable] types, enums as numbers; missing fields keep their defaults).
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset(string text) { m_Text = text; }
        public string text { get { return m_Text; } }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        public static T Load<T>(string path) where T : Object
        {
            // Only text assets load here, and any other type gives null, where Unity would load
            // the asset of the requested type.
            if (typeof(T) != typeof(TextAsset) && typeof(T) != typeof(Object)) return null;
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string ext in TextExtensions)
                if (File.Exists(basePath + ext))
                    return (T)(Object)new TextAsset(File.ReadAllText(basePath + ext)) { name = Path.GetFileName(path) };
            return null;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            if (typeof(Object).IsAssignableFrom(typeof(T))) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            // On malformed text JsonDocument.Parse throws JsonException, whereas Unity's FromJson
            // throws ArgumentException, so code that catches ArgumentException misses it here.
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return (T)Read(doc.RootElement, typeof(T), null);
            }
        }

        static object Read(JsonElement e, Type t, object existing)
        {
            try
            {
                if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : existing;
                if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True ? true : e.ValueKind == JsonValueKind.False ? (object)false : existing;
                if (t.IsEnum) return e.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, e.GetInt64()) : existing;
                if (t.IsPrimitive) return e.ValueKind == JsonValueKind.Number ? Convert.ChangeType(e.GetDouble(), t) : existing;
                if (typeof(Object).IsAssignableFrom(t)) return existing;
                if (t.IsArray || Serializer.IsList(t))
                {
                    if (e.ValueKind != JsonValueKind.Array) return existing;
                    Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    IList list = t.IsArray ? Array.CreateInstance(et, e.GetArrayLength()) : (IList)Activator.CreateInstance(t);
                    int i = 0;
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        object v = Read(item, et, et.IsValueType ? Activator.CreateInstance(et) : null);
                        if (t.IsArray) list[i++] = v; else list.Add(v);
                    }
                    return list;
                }
                if (e.ValueKind != JsonValueKind.Object) return existing;
                object target = existing ?? Serializer.NewInstance(t);
                foreach (FieldInfo f in Serializer.SerializedFields(t))
                {
                    JsonElement v;
                    if (e.TryGetProperty(f.Name, out v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
                }
                return target;
            }
            catch (FormatException) { return existing; }
            catch (OverflowException) { return existing; }
            catch (InvalidCastException) { return existing; }
        }
    }
}
