using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    // Small tools the track builders share: layers, inspector fields (private [SerializeField] ones
    // too, as the inspector sets them), blank art and plain nodes with a collider.
    internal static class TrackKit
    {
        // The project's layers (Unity's user layers start at 8). The start defines them before _Cn is
        // first read.
        static readonly string[] LayerNames =
            { "Obstacle", "Platform", "ExtraLane", "Player", "3DGUI", "CoinMagnet", "CoinExtraMagnet" };

        public static void DefineLayers()
        {
            for (int i = 0; i < LayerNames.Length; i++) Engine.DefineLayer(8 + i, LayerNames[i]);
        }

        public static int Layer(string name)
        {
            int layer = LayerMask.NameToLayer(name);
            if (layer < 0) throw new InvalidOperationException("Layer " + name + " is not defined");
            return layer;
        }

        // Sets an inspector field by name, public or [SerializeField] private, on the type or a base.
        public static void Set(object target, string field, object value) { Ui.Set(target, field, value); }

        static readonly Dictionary<string, Material> s_Materials = new Dictionary<string, Material>();

        public static Material Mat(string name)
        {
            Material m;
            if (!s_Materials.TryGetValue(name, out m))
            {
                m = new Material(name);
                s_Materials[name] = m;
            }
            return m;
        }

        public static GameObject Node(string name, Transform parent, Vector3 localPosition, int layer = 0, string tag = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            go.layer = layer;
            if (tag != null) go.tag = tag;
            return go;
        }

        // Blank art: a mesh whose bounds are the model's size, and a renderer with a named material.
        public static void Art(GameObject go, Vector3 center, Vector3 size, string material)
        {
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = go.name, bounds = new Bounds(center, size) };
            go.AddComponent<MeshRenderer>().sharedMaterial = Mat(material);
        }

        public static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        // A model child with blank art (no collider), e.g. a rider's body or a tree.
        public static GameObject Model(string name, Transform parent, Vector3 localPosition, Vector3 size, string material)
        {
            GameObject go = Node(name, parent, localPosition, parent != null ? parent.gameObject.layer : 0);
            Art(go, new Vector3(0f, size.y / 2f, 0f), size, material);
            return go;
        }
    }
}
