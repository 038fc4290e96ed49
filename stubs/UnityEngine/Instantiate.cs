// Stand-in for part of the Unity engine: Instantiate's cloning and the serialization rules it follows.
// A clone gets its components' serialized fields (public or [SerializeField]: primitives, strings, enums,
// Unity structs, object references, arrays, List<T>, [Serializable] classes copied by value); other fields
// keep what the constructor gives. References into the cloned hierarchy point at the clone's parts.
// Objects that Unity would load from serialized data (scene and prefab objects) get Unity's loaded form:
// no null strings, arrays, lists or [Serializable] class fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            // Only a Material is cloned when the original is neither a GameObject nor a component:
            // any other type throws NotSupportedException here. Unity's Instantiate also copies
            // other Object types, such as ScriptableObjects and meshes.
            if (src == null)
            {
                if (original is Material) return new Material((Material)original) { name = original.name + "(Clone)" };
                throw new NotSupportedException("Instantiate of " + original.GetType().Name + " is not supported by the stand-in.");
            }

            Lifecycle.BeginDefer();
            try
            {
                var map = new Dictionary<Object, Object>();
                GameObject clone = CloneTree(src, map);
                clone.name = src.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> kv in map)
                    if (kv.Key is Component)
                    {
                        Serializer.CopyFields(kv.Key, kv.Value, kv.Key.GetType(), map, 0);
                        Serializer.Normalize(kv.Value, kv.Value.GetType(), 0);
                    }

                Transform st = src.m_Transform, ct = clone.m_Transform;
                // With a parent, the position and rotation arguments are not read at all; only
                // worldStays is used. Unity's Instantiate overload that takes a position, a
                // rotation and a parent puts the clone at that world position and rotation.
                if (parent != null)
                {
                    ct.m_Parent = parent;
                    parent.m_Children.Add(ct);
                    if (worldStays) { ct.position = st.position; ct.rotation = st.rotation; }
                }
                else
                {
                    clone.MoveRootToScene(SceneManagement.SceneManager.SceneForNewObject());
                    ct.m_LocalPosition = position ?? st.position;
                    ct.m_LocalRotation = rotation ?? st.rotation;
                    ct.m_LocalScale = st.lossyScale;
                }
                Lifecycle.Activate(clone);
                return original is GameObject ? clone : map[original];
            }
            finally { Lifecycle.EndDefer(); }
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true);
            go.m_Active = src.m_Active;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            if (src.m_Transform is RectTransform) go.m_Transform.BecomeRect();
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                if (c is Transform) { map[c] = go.m_Transform; continue; }
                Component copy = Component.Create(c.GetType(), go);
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cc = CloneTree(child.m_GameObject, map);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }
    }

    internal static class Serializer
    {
        const int MaxDepth = 7;   // Unity's nesting limit for [Serializable] classes

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        public static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] cached;
            if (s_Fields.TryGetValue(type, out cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true))
                        list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        static bool IsPlain(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string)
                || (t.IsValueType && t.Assembly == typeof(Vector3).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine"));
        }

        static bool IsSerializableClass(Type t)
        {
            return !t.IsAbstract && !t.IsGenericType && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsSerializable(Type t, bool allowCollection)
        {
            if (IsPlain(t) || typeof(Object).IsAssignableFrom(t)) return true;
            if (allowCollection && t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (allowCollection && IsList(t)) return IsSerializable(t.GetGenericArguments()[0], false);
            return IsSerializableClass(t);
        }

        // Field initializers run when there is a parameterless constructor; otherwise the object starts blank, as Unity's does.
        internal static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        public static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
                f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
        }

        static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            if (IsPlain(type)) return value;
            if (type.IsArray)
            {
                var a = (Array)value;
                Type et = type.GetElementType();
                Array r = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), et, map, depth), i);
                return r;
            }
            if (IsList(type))
            {
                Type et = type.GetGenericArguments()[0];
                var r = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)value) r.Add(Copy(e, et, map, depth));
                return r;
            }
            if (depth >= MaxDepth) return null;
            object copy = NewInstance(type);
            CopyFields(value, copy, type, map, depth + 1);
            return copy;
        }

        // What loading from serialized data gives: null strings, arrays, lists and [Serializable] objects become empty ones.
        public static void Normalize(object target, Type type, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                Type ft = f.FieldType;
                if (typeof(Object).IsAssignableFrom(ft) || IsPlain(ft) && ft != typeof(string)) continue;
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (IsList(ft)) v = Activator.CreateInstance(ft);
                    else if (depth < MaxDepth && !ft.IsValueType) v = NewInstance(ft);
                    else continue;
                    f.SetValue(target, v);
                }
                if (ft == typeof(string)) continue;
                if (ft.IsArray || IsList(ft))
                {
                    Type et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                    if (IsSerializableClass(et) && depth < MaxDepth)
                    {
                        var list = (IList)v;
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i] == null) list[i] = NewInstance(et);
                            Normalize(list[i], et, depth + 1);
                        }
                    }
                }
                else if (depth < MaxDepth && !ft.IsValueType) Normalize(v, ft, depth + 1);
            }
        }

        public static void NormalizeTree(GameObject go)
        {
            foreach (Component c in go.m_Components) Normalize(c, c.GetType(), 0);
            foreach (Transform child in go.m_Transform.m_Children) NormalizeTree(child.m_GameObject);
        }
    }
}
