// Stand-in for Unity's built-in components (animator, physics bodies and contacts, renderers,
// audio, camera) and for Resources and Input; not the real engine. No rendering, mixing or physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>A placeholder clip: how it starts, how long it lasts, and its events.</summary>
    public class AnimationClip : Object
    {
        public float length = 1;
        public bool loop;
        /// <summary>Starts on this trigger; or, with entry, whenever the animator is enabled.</summary>
        public string trigger;
        public bool entry;
        /// <summary>Starts when this int parameter falls below intBelow.</summary>
        public string intParameter;
        public int intBelow;
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public class Animator : Behaviour
    {
        [SerializeField] List<AnimationClip> m_clips = new List<AnimationClip>();
        readonly Dictionary<int, object> m_parameters = new Dictionary<int, object>();
        AnimationClip m_playing;
        float m_clipTime;

        public static int StringToHash(string name) => name.Aggregate(17, (h, ch) => h * 31 + ch);

        public void AddClip(AnimationClip clip) => m_clips.Add(clip);

        /// <summary>The clip playing, or null.</summary>
        public string currentClip => m_playing?.name;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            var clip = m_clips.FirstOrDefault(c => c.trigger != null && StringToHash(c.trigger) == id);
            // A matching clip starts at once here, with no transition or blend time, unlike Unity,
            // where a trigger feeds the controller's transitions.
            if (live && clip != null) Play(clip);
            else m_parameters[id] = true;
        }

        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => m_parameters.Remove(id);
        public void SetBool(string name, bool value) => m_parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_parameters[id] = value;
        public bool GetBool(string name) => m_parameters.TryGetValue(StringToHash(name), out var v) && (bool)v;
        public void SetFloat(string name, float value) => m_parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_parameters[id] = value;
        public float GetFloat(string name) => m_parameters.TryGetValue(StringToHash(name), out var v) ? (float)v : 0;

        public void SetInteger(string name, int value)
        {
            int id = StringToHash(name), old = m_parameters.TryGetValue(id, out var v) ? (int)v : 0;
            m_parameters[id] = value;
            var clip = m_clips.FirstOrDefault(c => c.intParameter == name && value < c.intBelow && old >= c.intBelow);
            if (live && clip != null) Play(clip);
        }

        void Play(AnimationClip clip)
        {
            m_parameters.Remove(StringToHash(clip.trigger ?? ""));
            m_playing = clip;
            m_clipTime = 0;
        }

        internal override void OnEngineEnable()
        {
            m_playing = null;
            var entry = m_clips.FirstOrDefault(c => c.entry);
            if (entry != null) Play(entry);
        }

        internal override void OnEngineDisable() => m_playing = null;

        /// <summary>Runs the playing clip on; its events call SendMessage(functionName, intParameter).</summary>
        internal void Advance(float dt)
        {
            var clip = m_playing;
            if (clip == null || !live) return;
            float from = m_clipTime;
            m_clipTime += dt;
            foreach (var e in clip.events.Where(e => e.time > from + 1e-4f && e.time <= m_clipTime + 1e-4f).ToList())
            {
                if (m_playing != clip || !live) return;
                SendMessage(e.functionName, e.intParameter);
            }
            if (m_playing == clip && m_clipTime >= clip.length - 1e-4f)
            {
                if (clip.loop) m_clipTime = 0;
                else m_playing = null;
            }
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    /// <summary>No simulation: the engine moves the transform by the velocity each fixed step.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public RigidbodyType2D bodyType;
        /// <summary>
        /// Mass is ignored here: velocity grows by force times deltaTime, unlike Unity, where the
        /// same force gives a heavier body less speed.
        /// </summary>
        public void AddForce(Vector2 force) => velocity += force * Time.deltaTime;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal override void OnEngineDisable() => Engine.EndContacts(this);
    }

    public class BoxCollider2D : Collider2D { }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public Collision2D(Collider2D other, Vector2 point)
        {
            collider = other;
            contacts = new[] { new ContactPoint2D { point = point } };
        }
        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public ContactPoint2D[] contacts { get; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Material
    {
        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => m_floats[name] = value;
        public float GetFloat(string name) => m_floats.TryGetValue(name, out var v) ? v : 0;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        Material m_material;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder;
        public Material material => m_material ??= new Material();
        /// <summary>A placeholder sprite is one unit, so the size is the transform's scale.</summary>
        public Bounds bounds => new Bounds { size = transform.lossyScale };
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public enum AudioRolloffMode { Logarithmic, Linear }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };

        /// <summary>Reads the length from a WAV file's header.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int channels = BitConverter.ToInt16(wav, 22), rate = BitConverter.ToInt32(wav, 24), bits = BitConverter.ToInt16(wav, 34);
            int pos = 12;
            while (pos + 8 <= wav.Length && System.Text.Encoding.ASCII.GetString(wav, pos, 4) != "data") pos += 8 + BitConverter.ToInt32(wav, pos + 4);
            int dataSize = BitConverter.ToInt32(wav, pos + 4);
            return new AudioClip { name = name, length = (float)dataSize / (rate * channels * bits / 8) };
        }
    }

    /// <summary>No mixer: a source plays from Play until Stop.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// This stub never starts a source on its own, even with playOnAwake set, unlike Unity,
        /// which plays the clip on awake when playOnAwake is true.
        /// </summary>
        public bool loop, playOnAwake = true;
        public float volume = 1, pitch = 1;
        public AudioRolloffMode rolloffMode;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Loads files under the output's Resources folder: .json/.txt as TextAsset, .wav as AudioClip.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (!loaded.TryGetValue(path, out var found))
            {
                var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                var file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
                var ext = Path.GetExtension(file ?? "").ToLowerInvariant();
                // Only .wav, .json and .txt files load; any other file, or no file, gives null,
                // and that null stays cached for the path, unlike Unity, which also loads sprites,
                // prefabs and other assets.
                found = ext == ".wav" ? AudioClip.FromWav(Path.GetFileName(path), File.ReadAllBytes(file))
                    : ext == ".json" || ext == ".txt" ? new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) }
                    : null;
                loaded[path] = found;
            }
            return found as T;
        }
    }

    /// <summary>
    /// Only these three codes exist here, unlike Unity's KeyCode, which names every key and pad
    /// button.
    /// </summary>
    public enum KeyCode { None, Escape, Space }

    /// <summary>Keys and axes that the host sets. A key is down only in the frame after PressKey.</summary>
    public static class Input
    {
        static HashSet<string> s_queued = new HashSet<string>(), s_down = new HashSet<string>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key.ToString());
        /// <summary>Key names as KeyCode spells them, e.g. "Joystick2Button7", "JoystickButton7".</summary>
        public static bool GetKeyDown(string name) => s_down.Contains(name);
        /// <summary>
        /// An axis that was never set reads 0 here, unlike Unity, which throws for an axis name not
        /// set up in the input settings.
        /// </summary>
        public static float GetAxis(string name) => s_axes.TryGetValue(name, out var v) ? v : 0;

        /// <summary>The host presses a key for the next frame; a pad's button also presses it for any pad.</summary>
        public static void PressKey(string name)
        {
            s_queued.Add(name);
            var m = Regex.Match(name, @"^Joystick\d+Button(\d+)$");
            if (m.Success) s_queued.Add("JoystickButton" + m.Groups[1].Value);
        }

        public static void SetAxis(string name, float value) => s_axes[name] = value;

        internal static void BeginFrame()
        {
            s_down = s_queued;
            s_queued = new HashSet<string>();
        }

        internal static void Reset()
        {
            s_queued.Clear();
            s_down.Clear();
            s_axes.Clear();
        }
    }
}
