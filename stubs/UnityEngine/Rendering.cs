// Stand-in for part of the Unity engine: what draws (Renderer, MeshRenderer, MeshFilter, Mesh, Material,
// Shader globals, Sprite, Camera, Canvas, CanvasGroup). Nothing is drawn: they keep their state.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Mesh() { }
        public Bounds bounds { get; set; }
    }

    public sealed class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }   // host-side: a placeholder sprite
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

        public Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
        }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
    }

    public sealed class Shader : Object
    {
        static readonly List<string> s_Ids = new List<string>();
        static readonly Dictionary<int, Color> s_Colors = new Dictionary<int, Color>();
        static readonly Dictionary<int, float> s_Floats = new Dictionary<int, float>();
        Shader() { }

        public static int PropertyToID(string name)
        {
            int i = s_Ids.IndexOf(name);
            if (i < 0) { s_Ids.Add(name); i = s_Ids.Count - 1; }
            return i;
        }
        public static void SetGlobalColor(int nameID, Color value) { s_Colors[nameID] = value; }
        public static void SetGlobalFloat(int nameID, float value) { s_Floats[nameID] = value; }
    }

    public abstract class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        bool m_Instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_Instanced = false; } }
        // The first read makes this renderer its own copy, as Unity does.
        public Material material
        {
            get
            {
                if (!m_Instanced && m_Material != null)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_Instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_Instanced = false; }
        }
    }

    public sealed class MeshRenderer : Renderer { MeshRenderer() { } }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        MeshFilter() { }
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        /// <summary>
        /// Only a setter here; in Unity, reading mesh gives the renderer its own copy of the shared
        /// mesh, while this stub has no getter at all.
        /// </summary>
        public Mesh mesh { set { m_Mesh = value; } }
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_All = new List<Camera>();
        /// <summary>
        /// Fixed numbers here: Unity uses the camera's real pixel size and its own fieldOfView,
        /// which this stub does not have.
        /// </summary>
        const float ScreenWidth = 1080f, ScreenHeight = 1920f;   // a portrait phone screen
        const float FieldOfView = 60f;

        Camera() { s_All.Add(this); }

        // The first enabled camera tagged "MainCamera" in the live world.
        public static Camera main
        {
            get
            {
                s_All.RemoveAll(c => c.m_Destroyed);
                foreach (Camera c in s_All)
                    if (c.m_Running && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Perspective: screen pixels (origin bottom left) at z units in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = position.z * Mathf.Sin(FieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(FieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfW = halfH * ScreenWidth / ScreenHeight;
            var local = new Vector3((position.x / ScreenWidth * 2f - 1f) * halfW, (position.y / ScreenHeight * 2f - 1f) * halfH, position.z);
            Transform t = transform;
            return t.position + t.rotation * local;
        }
    }

    public sealed class Canvas : Behaviour { Canvas() { } }

    public sealed class CanvasGroup : Component
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        CanvasGroup() { }
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }
}
