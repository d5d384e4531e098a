// Stand-in for the Unity engine: a plain GameObject/Component/Transform hierarchy, coroutines run by
// a frame loop on a virtual clock (Engine), a console Debug, a file-backed PlayerPrefs and a WWW that
// has no network and hands back blank placeholder textures. Only what the scripts call is here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2 { public Vector2(float x, float y) { } }
    public struct Vector3 { }
    public struct Quaternion { }
    public struct Rect
    {
        public float width, height;
        public Rect(float x, float y, float width, float height) { this.width = width; this.height = height; }
    }

    public class Object
    {
        public string name;

        /// <summary>Deep copy of a prefab and its children, as a new live object.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return ((GameObject)original).Clone();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> live = new List<GameObject>();
        public List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            live.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) { activeSelf = value; }

        public static GameObject Find(string name) { return live.Find(o => o.name == name && o.activeInHierarchy); }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>This object's components, then each child's, depth first in hierarchy order.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        internal GameObject Clone()
        {
            GameObject copy = new GameObject(name) { activeSelf = activeSelf };
            foreach (Component component in components.Where(c => !(c is Transform)))
            {
                Component part = component.Copy();
                part.gameObject = copy;
                copy.components.Add(part);
            }
            foreach (Transform child in transform.children)
                child.gameObject.Clone().transform.SetParent(copy.transform, false);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        internal virtual Component Copy() { return (Component)MemberwiseClone(); }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        public Transform parent;
        public List<Transform> children = new List<Transform>();

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (this.parent != null) this.parent.children.Remove(this);
            this.parent = parent;
            parent.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null));
        }

        /// <summary>Runs the routine up to its first yield at once, as Unity does; Engine runs the rest.</summary>
        public void StartCoroutine(IEnumerator routine) { Engine.Resume(routine); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// The host's player loop: calls Start, and runs frames of 1/60 s on a virtual clock until no
    /// coroutine is left, so that a WaitForSeconds passes without real waiting.
    /// </summary>
    public static class Engine
    {
        static float time;
        static List<KeyValuePair<float, IEnumerator>> waiting = new List<KeyValuePair<float, IEnumerator>>();

        /// <summary>A new scene: no live objects, no coroutines.</summary>
        public static void Reset()
        {
            GameObject.live.Clear();
            waiting.Clear();
        }

        public static void Start(MonoBehaviour script)
        {
            script.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(script, null);
        }

        public static void Run()
        {
            while (waiting.Count > 0)
            {
                time += 1f / 60;
                var due = waiting.Where(w => w.Key <= time).ToList();
                waiting.RemoveAll(due.Contains);
                foreach (var routine in due) Resume(routine.Value);
            }
        }

        internal static void Resume(IEnumerator routine)
        {
            if (!routine.MoveNext()) return;
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            waiting.Add(new KeyValuePair<float, IEnumerator>(time + (wait == null ? 0 : wait.seconds), routine));
        }
    }

    public enum TextureFormat { DXT1 }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        /// <summary>As in Unity, no texture gives no sprite.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return texture == null ? null : new Sprite { texture = texture, rect = rect }; }
    }

    /// <summary>No network here: what it downloads is a blank 50x50 placeholder named after the URL.</summary>
    public class WWW : IDisposable
    {
        public string url, error;
        public WWW(string url) { this.url = url; }
        public Texture2D texture { get { return new Texture2D(50, 50) { name = url }; } }
        /// <summary>As in Unity, the texture takes the downloaded image's size.</summary>
        public void LoadImageIntoTexture(Texture2D texture) { texture.name = url; texture.width = texture.height = 50; }
        public void Dispose() { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    /// <summary>Save writes the values to the file that PLAYERPREFS_FILE names, PlayerPrefs.json by default.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values = new Dictionary<string, int>();
        public static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.json"; } }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(values)); }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T>
    {
        List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> call) { listeners.Add(call); }
        public void Invoke(T value) { foreach (Action<T> call in listeners.ToArray()) call(value); }
    }
}
