// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement):
// only the members that the plugins call, with no rendering, physics or input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum TextAnchor { LowerLeft, LowerRight }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public override string ToString() => $"({x}, {y}, {z}, {w})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Sin(float f) => (float)Math.Sin(f);
        /// <summary>
        /// System.Math.Clamp throws when min exceeds max, whereas Unity's Mathf.Clamp never throws.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        public static float time;
        public static int frameCount;
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        // 2^24 + 1 steps, so that both min and max can come out.
        public static float Range(float min, float max) => min + (max - min) * (rng.NextInt64(0, (1 << 24) + 1) / (float)(1 << 24));
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer = "";
    }

    public class GameObject
    {
        public static readonly List<GameObject> all = new List<GameObject>();
        public string name;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        // The host's hook: every message that reaches this object, as if a receiver took it.
        public Action<string, object> messageReached;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Unlike Unity, adding a component calls no Awake or OnEnable; Start comes only with the
        /// host's next RunFrame.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => Subtree().SelectMany(g => g.GetComponents<T>()).FirstOrDefault();

        IEnumerable<GameObject> Subtree() => transform.children.SelectMany(t => t.gameObject.Subtree()).Prepend(this);

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (GameObject go in Subtree().ToList())
            {
                if (go.messageReached != null)
                {
                    go.messageReached(methodName, parameter);
                    received = true;
                }
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    received |= mb.Receive(methodName, parameter);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                SuperController.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public string name => gameObject.name;
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.BroadcastMessage(methodName, parameter, options);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount => children.Count;

        /// <summary>
        /// Unlike Unity, the transform stays in its old parent's children, and a null parent throws
        /// instead of making it a root.
        /// </summary>
        public void SetParent(Transform p)
        {
            parent = p;
            p.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal class Repeating { public string method; public float next, rate; }
        internal readonly List<Repeating> repeating = new List<Repeating>();
        internal bool started;

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            repeating.Add(new Repeating { method = methodName, next = Time.time + time, rate = repeatRate });
        }

        public void CancelInvoke() => repeating.Clear();

        // Calls the named method, private ones too, with no parameter or one; an exception is
        // logged. False when this behaviour has no such method.
        internal bool Receive(string methodName, object parameter)
        {
            MethodInfo m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length <= 1);
            if (m == null) return false;
            try
            {
                m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { parameter });
            }
            catch (Exception e)
            {
                Exception inner = (e as TargetInvocationException)?.InnerException ?? e;
                SuperController.LogError(methodName + ": " + inner.GetType().Name + ": " + inner.Message);
            }
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public GameObject[] GetRootGameObjects() => GameObject.all.Where(g => g.transform.parent == null).ToArray();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}

namespace UnityEngine.UI
{
    public class Text
    {
        public bool supportRichText;
        public TextAnchor alignment;
        public string text;
    }

    public class Button
    {
        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            Action listeners;
            public void AddListener(Action call) => listeners += call;
            public void Invoke() => listeners?.Invoke();
        }
    }
}
