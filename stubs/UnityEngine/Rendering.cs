// Stand-in for the Unity engine: camera, renderers, placeholder assets, animator, audio, debug drawing and IMGUI.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Orthographic, looking along +z; the screen height spans 2 * orthographicSize world units.
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize { get; set; } = 5f;
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;
        /// <summary>
        /// Uses orthographic math in both directions whatever orthographic holds, and ignores the
        /// camera's rotation; Unity maps points through the camera's own projection and transform,
        /// so a perspective or rotated camera gives other points there.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width * 0.5f) * UnitsPerPixel, c.y + (p.y - Screen.height * 0.5f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width * 0.5f, (p.y - c.y) / UnitsPerPixel + Screen.height * 0.5f, p.z - c.z);
        }
    }

    public class Renderer : Component
    {
        Material m_material;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        // Unity hands each renderer its own copy of the material on first access.
        public Material material
        {
            get
            {
                if (m_material is null || !ReferenceEquals(m_material.owner, this)) m_material = new Material(m_material) { owner = this };
                return m_material;
            }
            set => m_material = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Material : Object
    {
        internal Renderer owner;
        public Vector2 mainTextureOffset { get; set; }
        public Material() { }
        /// <summary>
        /// Copies only name and mainTextureOffset; Unity's Material(Material) copies the source's
        /// shader and all of its properties.
        /// </summary>
        public Material(Material source) { if (source is not null) { name = source.name; mainTextureOffset = source.mainTextureOffset; } }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public float length { get; }
        public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => name == this.name;
    }

    // No real clips: the animator holds the state last played and its time (in nominal 1 s clips).
    // Host side: clips[state] runs when the state is entered (the clip's effect on the scene), and
    // next[state] is played when the state's 1 s has run out (an exit-time transition).
    public class Animator : Behaviour
    {
        public string state { get; private set; } = "";
        public readonly Dictionary<string, Action> clips = new Dictionary<string, Action>();
        public readonly Dictionary<string, string> next = new Dictionary<string, string>();
        float m_time;
        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime)) { if (stateName == state) return; normalizedTime = 0; }
            state = stateName;
            m_time = normalizedTime;
            if (clips.TryGetValue(stateName, out Action clip)) clip?.Invoke();
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = state, normalizedTime = m_time };
        internal override void Tick(float dt)
        {
            if (!enabled) return;
            m_time += dt;
            if (m_time >= 1f && next.TryGetValue(state, out string to)) Play(to, -1, 0f);
        }
    }

    public class AudioSource : Behaviour
    {
        float m_time;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        public void Play()
        {
            if (!isActiveAndEnabled) return;   // Unity cannot play a disabled source
            isPlaying = clip is not null;
            m_time = 0;
        }
        public void Stop() => isPlaying = false;
        internal override void OnAwake() { if (playOnAwake && enabled) Play(); }
        internal override void Tick(float dt)
        {
            if (!isPlaying || !enabled) return;
            m_time += dt;
            if (m_time >= clip.length) { if (loop) m_time -= clip.length; else isPlaying = false; }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.Error.WriteLine(message);
        public static void LogError(object message) => System.Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => System.Console.Error.WriteLine("Exception: " + e);
        /// <summary>
        /// Does nothing here; Unity's Debug.Break pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// These draw nothing here; Unity draws gizmos in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class GUI
    {
        /// <summary>
        /// Draws nothing here; Unity draws the label during an OnGUI pass.
        /// </summary>
        public static void Label(Rect position, string text) { }
    }

    // Buttons of a GUI pass are numbered from EngineHost.BeginGuiPass(); the one clicked returns true.
    public static class GUILayout
    {
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static bool Button(string text)
        {
            EngineHost.guiButtons.Add(text);
            if (EngineHost.guiButtons.Count - 1 != EngineHost.guiClick) return false;
            EngineHost.guiClick = -1;
            return true;
        }
    }
}
