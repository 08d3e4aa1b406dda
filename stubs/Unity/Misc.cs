// Stand-in for the Unity engine: not the real thing; Debug to standard output, the simulated clock, in-memory PlayerPrefs, JsonUtility, blank assets, scenes, audio, camera, 3D objects, screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime => EngineHost.FrameTime;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteAll() => prefs.Clear();
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value;
    }

    // Public fields of [Serializable] classes, as the engine does; a missing list or nested object comes back empty, not null.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions opts = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString,
        };
        public static T FromJson<T>(string json) => (T)Complete(JsonSerializer.Deserialize(json, typeof(T), opts));

        static object Complete(object o)
        {
            if (o == null || o is string || o.GetType().IsPrimitive) return o;
            if (o is IList l) { foreach (var e in l) Complete(e); return o; }
            foreach (var f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var t = f.FieldType;
                var v = f.GetValue(o);
                if (v == null && t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (v == null && t.IsClass && t != typeof(string) && t.GetConstructor(Type.EmptyTypes) != null
                    && (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || t.IsDefined(typeof(SerializableAttribute)))) f.SetValue(o, Activator.CreateInstance(t));
                else if (v != null && !t.IsValueType) Complete(v);
            }
            return o;
        }
    }

    // Resources.Load of an asset the project does not hold gives a blank one (the same one for the same path).
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            if (Engine.assets.TryGetValue(key, out var a)) return (T)a;
            var name = path.Substring(path.LastIndexOf('/') + 1);
            Object o = typeof(T) == typeof(GameObject) ? new GameObject(name, false) : (Object)Activator.CreateInstance(typeof(T), true);
            o.name = name; o.placeholder = true;
            return (T)(Engine.assets[key] = o);
        }
    }

    public class Sprite : Object { }
    public class Material : Object { }
    public class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = clip != null;
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public sealed class Camera : Behaviour
    {
        // The scene's main camera: the first camera in the scene, else a placeholder one.
        public static Camera main
        {
            get
            {
                foreach (var g in Engine.AllObjects(true)) if (g.FindLocal(typeof(Camera)) is Camera c) return c;
                return Engine.NewPlaceholder("Main Camera", null).GetComponent<Camera>();
            }
        }
        // No projection: screen and world coordinates are the same.
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    // 3D scene objects: a renderer's material, a collider that can be switched off, an animator's parameters, a 3D text.
    public class Renderer : Component { public Material material; }
    public class Collider : Component { public bool enabled = true; }
    public class BoxCollider : Collider { }
    public class TextMesh : Component { public string text; }
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        public void SetInteger(string name, int value) => integers[name] = value;
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Records the scene and ends the current one: its objects are destroyed at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            EngineHost.LoadedScene = sceneName;
            foreach (var g in Engine.roots.ToList()) Object.Destroy(g);
        }
    }
}
