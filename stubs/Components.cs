// Stand-in for the Unity engine: its built-in components and services (Camera, renderers,
// Animator, audio, particles, Resources, Time, Debug, Gizmos, Application, attributes and yield
// instructions). Nothing is drawn or heard: each keeps the state the scripts set and read.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        internal Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class Coroutine
    {
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { set { } }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get { return 0.02f; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public static class Debug
    {
        /// <summary>Every message logged since the last Engine.Reset.</summary>
        public static readonly List<string> logs = new List<string>();

        public static void Log(object message)
        {
            logs.Add(message + "");
        }

        internal static void LogWarning(object message)
        {
            logs.Add("Warning: " + message);
        }

        public static void LogError(object message)
        {
            logs.Add("Error: " + message);
            Console.Error.WriteLine("Error: " + message);
        }

        internal static void LogException(Exception exception)
        {
            LogError(exception);
        }
    }

    public static class Gizmos
    {
        public static Color color { set { } }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Application
    {
        public static event Action quitting;

        public static bool isEditor { get { return false; } }

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    public static class Cursor
    {
        public static bool visible { set { } }
    }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect = (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    Camera c = go.tag == "MainCamera" && go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if (c != null && c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float h = orthographicSize * 2;
            return new Vector3(p.x + (position.x / Screen.width - 0.5f) * h * aspect, p.y + (position.y / Screen.height - 0.5f) * h, p.z + position.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public Color color = Color.white;
    }

    /// <summary>A blank placeholder for art: a name and a size in world units.</summary>
    public class Sprite : Object
    {
        public Bounds bounds;

        public Sprite(string name, Vector2 size)
        {
            this.name = name;
            bounds = new Bounds { size = size };
        }
    }

    public class AnimatorControllerParameter
    {
        public string name;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public float speed = 1;
        /// <summary>The state last started with Play, and its normalized time.</summary>
        public string playing;
        public float playingTime;

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
                foreach (string key in values.Keys)
                {
                    list.Add(new AnimatorControllerParameter { name = key });
                }
                return list.ToArray();
            }
        }

        public void SetBool(string name, bool value) { values[name] = value; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetInteger(string name, int value) { values[name] = value; }
        public void SetTrigger(string name) { values[name] = true; }
        public void ResetTrigger(string name) { values[name] = false; }
        public bool GetBool(string name) { return values.TryGetValue(name, out object v) && v is bool b && b; }
        public int GetInteger(string name) { return values.TryGetValue(name, out object v) && v is int i ? i : 0; }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            playing = stateName;
            playingTime = normalizedTime;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public float panStereo;
        bool playing;
        float startTime;

        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class ParticleSystem : Component
    {
        public int particleCount;

        public void Emit(int count)
        {
            particleCount += count;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        internal TextAsset(string text)
        {
            this.text = text;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>The host registers a prefab that scripts load by path; it is built once, as an asset.</summary>
        public static void Register(string path, Func<GameObject> build)
        {
            builders[path] = build;
            prefabs.Remove(path);
        }

        internal static void Clear()
        {
            builders.Clear();
            prefabs.Clear();
        }

        public static Object Load(string path)
        {
            if (builders.TryGetValue(path, out Func<GameObject> build))
            {
                if (!prefabs.ContainsKey(path))
                {
                    prefabs[path] = Engine.BuildAsset(build);
                }
                return prefabs[path];
            }
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
                {
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object o = Load(path);
            if (o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)))
            {
                return go.GetComponent<T>();
            }
            return o as T;
        }
    }
}
