// Stand-in for the Unity engine's services and plain components (Resources, PlayerPrefs, Application,
// Input, Debug, Analytics, physics, camera, renderers, audio): no rendering, no sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; }

        internal TextAsset(byte[] data) { bytes = data; }

        public string text { get { return new StreamReader(new MemoryStream(bytes)).ReadToEnd(); } }
    }

    /// <summary>Assets under the Resources folder beside the build, and the prefabs the host registers.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

        public static Object Load(string path) { return Load(path, null); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if ((type == null || type == typeof(GameObject)) && s_Prefabs.TryGetValue(path, out GameObject prefab))
                return prefab;
            if (type != null && type != typeof(TextAsset))
                return null;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }

        /// <summary>
        /// The type argument is ignored, and only prefabs the host registered under the folder are
        /// returned, never files on disk, whereas Unity filters the assets at the path by type.
        /// </summary>
        public static Object[] LoadAll(string path, Type type)
        {
            return s_Prefabs.Where(p => p.Key.StartsWith(path + "/")).Select(p => (Object)p.Value).ToArray();
        }

        /// <summary>
        /// Unity frees unreferenced assets here; this stub does nothing.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>Kept in a file under persistentDataPath, so that they last from one start to the next.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_Store = new Store();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
        }

        static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Store)); }

        public static int GetInt(string key) { return s_Store.Ints.TryGetValue(key, out int v) ? v : 0; }

        /// <summary>
        /// Every set writes the whole store to disk at once, whereas Unity keeps changes in memory
        /// until PlayerPrefs.Save or quitting.
        /// </summary>
        public static void SetInt(string key, int value) { s_Store.Ints[key] = value; Save(); }

        public static string GetString(string key) { return s_Store.Strings.TryGetValue(key, out string v) ? v : ""; }

        public static void SetString(string key, string value) { s_Store.Strings[key] = value; Save(); }
    }

    public enum RuntimePlatform { WindowsEditor, Android, IPhonePlayer }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = Path.GetFullPath("data");

        public static string dataPath { get { return AppContext.BaseDirectory; } }

        /// <summary>
        /// Always Android in this stub, while Unity reports the platform the game actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static string identifier { get; internal set; } = "";

        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>
        /// Prints the address instead of opening it, as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }

        /// <summary>
        /// Only prints the level name; no scene is loaded or unloaded, unlike Unity.
        /// </summary>
        public static void LoadLevel(string name) { Console.WriteLine("LoadLevel " + name); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "device-" + Environment.MachineName; } }
    }

    public enum KeyCode { None, Escape, F1 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>Set by the host for the coming frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        internal static bool s_Mouse, s_MouseDown;
        internal static Vector3 s_MousePosition;

        internal static void Clear()
        {
            s_Keys.Clear();
            s_MouseDown = false;
        }

        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }

        /// <summary>
        /// Always zero, so touch input never arrives and GetTouch gives a default Touch, unlike
        /// Unity on a touch device.
        /// </summary>
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index) { return default(Touch); }

        public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }

        public static bool GetMouseButton(int button) { return button == 0 && s_Mouse; }

        public static Vector3 mousePosition { get { return s_MousePosition; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        /// <summary>
        /// Warnings are printed exactly as Log prints them, with no separate warning level.
        /// </summary>
        public static void LogWarning(object message) { Console.WriteLine(message); }
    }

    public static class Screen
    {
        public static int width { get { return 720; } }

        public static int height { get { return 1280; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject { get; }
        public ContactPoint[] contacts { get; }

        public Collision(GameObject other, Vector3 point)
        {
            gameObject = other;
            contacts = new[] { new ContactPoint { point = point } };
        }
    }

    /// <summary>An orthographic view of size 1 around the camera's position, for the screen-to-world mapping.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;

        /// <summary>
        /// Camera rotation, fieldOfView and orthographic are all ignored, and p.z is passed through
        /// unchanged rather than used as a distance from the camera as Unity does.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height;
            return transform.position + new Vector3((p.x / Screen.width - 0.5f) * 2f * aspect, (p.y / Screen.height - 0.5f) * 2f, p.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3(d.x / (2f * aspect) + 0.5f, d.y / 2f + 0.5f, d.z);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        public int renderQueue;

        public Material(Material source)
        {
            if (source is null)
                return;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            renderQueue = source.renderQueue;
        }

        public void SetColor(string name, Color color) { m_Colors[name] = color; }
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = { new Material(null) };
        MaterialPropertyBlock m_Block;
        public int sortingOrder;

        /// <summary>
        /// The same array is returned as for sharedMaterials, whereas Unity's materials gives this
        /// renderer its own copies.
        /// </summary>
        public Material[] materials { get { return m_Materials; } set { m_Materials = value; } }

        public Material[] sharedMaterials { get { return m_Materials; } set { m_Materials = value; } }

        public void SetPropertyBlock(MaterialPropertyBlock block) { m_Block = block; }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class Texture : Object { }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }

        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }
    }

    public class Sprite : Object { }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Only prints the object's name, with no clip played.
        /// </summary>
        public void Play() { Console.WriteLine("Sound " + name + (AudioListener.volume > 0f ? "" : " (muted)")); }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("Analytics " + customEventName + " " + string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}

// The scripts import these namespaces and use nothing from them.
namespace UnityEngine.UI { static class Namespace { } }

namespace UnityEngine.SceneManagement { static class Namespace { } }
