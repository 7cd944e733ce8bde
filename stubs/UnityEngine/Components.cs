// Stand-in for the Unity engine's built-in components and assets: Camera (orthographic), renderers, sprites,
// 2D colliders with Physics2D ray hits, Resources (text files beside the program and assets the host
// registers), Animator (a controller maps a trigger to a clip length and its animation events), audio.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public static Camera main =>
            EngineLoop.allObjects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == "MainCamera")
                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;
        /// <summary>
        /// Only x, y and the camera's position are used here, so the camera's rotation is ignored
        /// and every camera is treated as orthographic; Unity also applies rotation and
        /// perspective.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
    }

    public class Sprite : Object { }
    public class Font : Object { }
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float v) ? v : 0f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }
    public class MeshRenderer : Renderer { }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>The host registers prefabs and assets under their Resources paths.</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;
        public static void Clear() => assets.Clear();

        public static Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                // A TextAsset is read from a file beside the program with one of these four
                // extensions; Unity also loads Resources text assets with other extensions, such
                // as .bytes or .csv.
                foreach (string ext in new[] { ".xml", ".txt", ".json", "" })
                    if (File.Exists(baseName + ext)) return new TextAsset(File.ReadAllText(baseName + ext)) { name = Path.GetFileName(path) };
                return null;
            }
            return assets.TryGetValue(path, out Object a) ? AsType(a, type) : null;
        }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object[] LoadAll(string path, Type type) =>
            assets.Where(p => p.Key == path || p.Key.StartsWith(path.TrimEnd('/') + "/"))
                  .OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => AsType(p.Value, type)).Where(a => a != null).ToArray();

        /// <summary>A prefab is asked for as the GameObject or as one of its components.</summary>
        static Object AsType(Object asset, Type type) =>
            type.IsInstanceOfType(asset) ? asset : asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
    }

    // ---- 2D physics ----
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual bool Contains(Vector2 world) => false;
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// The box is tested without the object's rotation, as is the polygon below; Unity's 2D
        /// colliders turn with their transform.
        /// </summary>
        internal override bool Contains(Vector2 world)
        {
            Vector3 s = transform.lossyScale, c = transform.position;
            float cx = c.x + offset.x * s.x, cy = c.y + offset.y * s.y;
            return Math.Abs(world.x - cx) <= Math.Abs(size.x * s.x) / 2f && Math.Abs(world.y - cy) <= Math.Abs(size.y * s.y) / 2f;
        }
    }
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        internal override bool Contains(Vector2 world)
        {
            Vector3 s = transform.lossyScale, c = transform.position;
            var pts = points.Select(p => new Vector2(c.x + (p.x + offset.x) * s.x, c.y + (p.y + offset.y) * s.y)).ToArray();
            bool inside = false;
            for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
                if ((pts[i].y > world.y) != (pts[j].y > world.y) &&
                    world.x < (pts[j].x - pts[i].x) * (world.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x)
                    inside = !inside;
            return inside;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        /// <summary>The first enabled collider along the ray (from the camera along +z, or back toward it), on the masked layers.</summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Collider2D best = null;
            float bestAlong = float.PositiveInfinity;
            float sign = ray.direction.z < 0 ? -1f : 1f;
            foreach (GameObject go in EngineLoop.allObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider2D col in go.GetComponents<Collider2D>())
                {
                    float along = sign * (col.transform.position.z - ray.origin.z);
                    // Each shape is tested only at the ray origin's x and y, so a slanted ray is
                    // handled as if it ran straight along z; Unity follows the ray's slant to each
                    // collider's depth.
                    if (!col.enabled || along < 0 || along > distance || !col.Contains(ray.origin)) continue;
                    if (along < bestAlong) { best = col; bestAlong = along; }
                }
            }
            return new RaycastHit2D { collider = best };
        }
    }

    // ---- animation ----
    /// <summary>What a Unity animator controller holds, as far as the game's code sees it: per trigger, the clip's
    /// length and the animation events (method name, optional argument) sent to the object when the clip ends.</summary>
    public class AnimatorController
    {
        public class Clip { public float length; public Action<GameObject> curves; public List<(string method, object arg)> events = new List<(string, object)>(); }
        /// <summary>The default state, played when the animator is enabled ("Entry"), as Unity plays a controller's default state.</summary>
        public const string Entry = "Entry";
        public readonly Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
        public AnimatorController On(string trigger, float length, params (string method, object arg)[] events) => On(trigger, length, null, events);
        /// <summary>A clip whose animated values (curves) are set on the object when it starts.</summary>
        public AnimatorController On(string trigger, float length, Action<GameObject> curves, params (string method, object arg)[] events)
        {
            clips[trigger] = new Clip { length = length, curves = curves, events = events.ToList() };
            return this;
        }
    }

    public class Animator : Behaviour
    {
        public AnimatorController controller;
        public string currentState;
        AnimatorController.Clip playing;
        float playingTime;

        public void SetTrigger(string name)
        {
            if (controller == null || !controller.clips.TryGetValue(name, out var clip)) return;
            currentState = name;
            playing = clip;
            playingTime = 0f;
            clip.curves?.Invoke(gameObject);
        }
        /// <summary>
        /// This is empty here because SetTrigger starts its clip at once. In Unity, a set trigger
        /// waits until a transition uses it, and ResetTrigger clears it.
        /// </summary>
        public void ResetTrigger(string name) { }

        void OnEnable()
        {
            if (controller != null && controller.clips.ContainsKey(AnimatorController.Entry)) SetTrigger(AnimatorController.Entry);
        }

        void Update()
        {
            if (playing == null) return;
            playingTime += Time.deltaTime;
            if (playingTime + 1e-4f < playing.length) return;
            var done = playing;
            playing = null;
            foreach (var (method, arg) in done.events) gameObject.SendMessage(method, arg);
        }
    }

    // ---- audio ----
    public class AudioClip : Object
    {
        public float length = 1f;
    }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool playOnAwake = true;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, even after a clip that does not loop has run its
        /// length; in Unity, it turns false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        void Awake() { if (playOnAwake && clip != null) Play(); }
    }
}
