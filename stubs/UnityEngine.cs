// Stand-in for the Unity engine (namespace UnityEngine), written from the calls of src/ and example/:
// objects, components and the frame loop that the engine runs. Engine is the stand-in's own loop:
// Engine.Run advances game time by whole frames of Engine.step, Engine.Reset starts an empty scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class Engine
    {
        public const float step = 0.02f;
        public static event Action tick;
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<GameObject> objects = new List<GameObject>();
        private static List<(float due, MonoBehaviour target, string method)> timers = new List<(float, MonoBehaviour, string)>();
        private static long frame;

        private static float time
        {
            get { return frame * step; }
        }

        public static void Reset()
        {
            frame = 0;
            tick = null;
            behaviours.Clear();
            objects.Clear();
            timers.Clear();
            Resources.prefabs.Clear();
            Application.hasQuit = false;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Ceiling(seconds / step - 0.001f); i > 0; i--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frame++;
            foreach (var b in behaviours.Where(b => b.Live() && !b.started).ToArray())
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b.Live()).ToArray())
            {
                Call(b, "Update");
            }
            while (timers.Count > 0)
            {
                var next = timers.OrderBy(t => t.due).First();
                if (next.due > time + 0.001f)
                {
                    break;
                }
                timers.Remove(next);
                if (!next.target.destroyed)
                {
                    Call(next.target, next.method);
                }
            }
            tick?.Invoke();
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void Invoke(MonoBehaviour target, string method, float seconds)
        {
            timers.Add((time + seconds, target, method));
        }

        internal static void Call(MonoBehaviour target, string method)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            try
            {
                target.GetType().GetMethod(method, flags, null, Type.EmptyTypes, null)?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            // The rotation argument is ignored in this stub, unlike Unity, whose Instantiate also
            // sets the copy's rotation.
            return GameObject.Clone(original, parent, position);
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return GameObject.Clone(original, parent, null);
        }

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here. Unity defers Destroy until after the current
            // Update loop.
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                gameObject.transform.SetParent(null);
                gameObject.Remove();
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
        }
    }

    public class Component : Object
    {
        private GameObject owner;

        // As in the engine, a destroyed component no longer reaches its object
        public GameObject gameObject
        {
            get
            {
                if (destroyed)
                {
                    throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
                }
                return owner;
            }
            internal set
            {
                owner = value;
            }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        internal bool Live()
        {
            return awoken && !destroyed && gameObject.activeInHierarchy;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class GameObject : Object
    {
        public int layer;
        public readonly RectTransform transform = new RectTransform();
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Attach(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            // This only sets the flag and runs pending Awake calls. Unity also calls OnEnable or
            // OnDisable on the object's behaviours.
            activeSelf = value;
            Awaken();
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Attach(component);
            Awaken();
            return component;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
            }
        }

        // Awake on each behaviour that is now active in the hierarchy for the first time
        private void Awaken()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (var behaviour in components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToArray())
            {
                behaviour.awoken = true;
                Engine.Call(behaviour, "Awake");
            }
            foreach (var child in transform.children.ToArray())
            {
                child.gameObject.Awaken();
            }
        }

        internal void Remove()
        {
            destroyed = true;
            Engine.objects.Remove(this);
            components.ForEach(c => c.destroyed = true);
            transform.children.ForEach(c => c.gameObject.Remove());
        }

        // As the engine's serializer: public fields copied, references into the copied hierarchy pointed at their copies
        internal static GameObject Clone(GameObject original, Transform parent, Vector3? position)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component))
            {
                // Only public instance fields are copied. Unity's Instantiate also copies private
                // fields marked SerializeField.
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    var value = field.GetValue(pair.Key);
                    if (value is Object o && map.ContainsKey(o))
                    {
                        value = map[o];
                    }
                    field.SetValue(pair.Value, value);
                }
            }
            copy.transform.SetParent(parent);
            if (position != null)
            {
                copy.transform.position = position.Value;
            }
            copy.Awaken();
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer, activeSelf = original.activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                copy.Attach(clone);
                map[component] = clone;
            }
            foreach (var child in original.transform.children)
            {
                Copy(child.gameObject, map).transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 eulerAngles;
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 position
        {
            // Only the parent's position is added. Unity also applies the parent's rotation and
            // scale.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void Rotate(float x, float y, float z)
        {
            eulerAngles = eulerAngles + new Vector3(x, y, z);
        }

        public Transform Find(string childName)
        {
            // This matches direct children by name only. Unity's Transform.Find also follows
            // slash-separated paths.
            return children.FirstOrDefault(c => c.gameObject.name == childName);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            // localPosition is kept, so the world position moves with the new parent. Unity's
            // SetParent keeps the world position by default.
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Camera : Component
    {
    }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
        public static readonly Vector3 zero = new Vector3(0, 0, 0);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity = new Quaternion();
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return min >= max ? min : random.Next(min, max);
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080, whereas Unity reports the real screen size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // rect and cam are ignored and the result is always true. Unity projects the point
            // through the camera onto the rectangle's plane and can return false.
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, 0);
            return true;
        }
    }

    public static class Application
    {
        public static bool hasQuit;

        public static string dataPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Assets"); }
        }

        public static void Quit()
        {
            // This only sets hasQuit. Unity's Quit closes the player.
            hasQuit = true;
        }
    }

    public static class Resources
    {
        public static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (prefabs.ContainsKey(path))
            {
                return prefabs[path] as T;
            }
            var file = new[] { ".png", ".json", ".txt" }.Select(e => Root(path) + e).FirstOrDefault(File.Exists);
            return file == null ? null : Read(file) as T;
        }

        public static Object[] LoadAll(string path)
        {
            return Directory.GetFiles(Root(path)).OrderBy(f => f, StringComparer.Ordinal).Select(Read).Where(a => a != null).ToArray();
        }

        private static string Root(string path)
        {
            return Path.Combine(Application.dataPath, "Resources", path);
        }

        private static Object Read(string file)
        {
            var name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file))
            {
                case ".png":
                    return new Sprite { name = name };
                case ".json":
                case ".txt":
                    return new TextAsset { name = name, text = File.ReadAllText(file) };
            }
            return null;
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }

        public static string ToJson(object obj)
        {
            // System.Text.Json writes a top-level list as an array. Unity's JsonUtility writes a
            // List as {}.
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }
    }
}
