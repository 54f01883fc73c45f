// Stand-in for the Unity engine's scene, components and frame loop: a host builds objects and runs frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every new GameObject in one static list that lookups, raycasts and frames scan; each
    /// frame calls Start once and then Update on every MonoBehaviour, found by name through
    /// reflection.
    /// </summary>
    public class Object
    {
        public static T FindObjectOfType<T>() => Engine.Objects.SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public int layer;
        public Transform transform = new();
        internal List<Component> components = new();
        public GameObject() => Engine.Objects.Add(this);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            var required = type.GetCustomAttribute<RequireComponent>()?.type;
            if (required != null && !components.Any(required.IsInstanceOfType))
            {
                AddComponent(required);
            }
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            // Calls Reset on every add and never calls Awake, whereas Unity calls Awake when a
            // component is added and calls Reset only in the editor.
            Engine.Call(component, "Reset");
            return component;
        }
    }

    public class Transform
    {
        public Vector3 position, localScale = new(1, 1, 1);
        public Quaternion rotation = new(System.Numerics.Quaternion.Identity);

        public Vector3 TransformDirection(Vector3 d)
        {
            var v = System.Numerics.Vector3.Transform(new(d.x, d.y, d.z), rotation.q);
            return new(v.X, v.Y, v.Z);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class AudioListener : Behaviour { }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000;
    }

    public class BoxCollider : Component { }

    public class Rigidbody : Component
    {
        public Vector3 position => transform.position;
        public Quaternion rotation => transform.rotation;
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
    }

    public static class Engine
    {
        public static readonly List<GameObject> Objects = new();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Application.isPlaying = true;
            var behaviours = Objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            behaviours.ForEach(b => Call(b, "Update"));
        }

        public static void Call(object target, string method) => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
        public static void Set(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Application
    {
        public static bool isPlaying;
    }

    public static class Input
    {
        public static readonly Dictionary<string, float> Axes = new();
        /// <summary>
        /// An unknown axis name gives 0 here, whereas Unity throws an ArgumentException for an axis
        /// that is not set up.
        /// </summary>
        public static float GetAxis(string name) => Axes.GetValueOrDefault(name);
    }

    public static class Physics
    {
        /// <summary>
        /// Only axis-aligned BoxColliders are tested, with rotation ignored, and the direction is
        /// not normalized, so maxDistance counts in lengths of it, unlike Unity.
        /// </summary>
        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            foreach (var o in Engine.Objects.Where(o => o.GetComponent<BoxCollider>() != null && (1 << o.layer & layerMask) != 0))
            {
                float[] p = Axes(ray.origin), d = Axes(ray.direction), c = Axes(o.transform.position), s = Axes(o.transform.localScale);
                float enter = float.NegativeInfinity, exit = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    float a = (c[i] - s[i] / 2 - p[i]) / d[i], b = (c[i] + s[i] / 2 - p[i]) / d[i];
                    enter = Math.Max(enter, Math.Min(a, b));
                    exit = Math.Min(exit, Math.Max(a, b));
                }
                if (0 <= enter && enter <= exit)
                {
                    return true;
                }
            }
            return false;
        }

        static float[] Axes(Vector3 v) => new[] { v.x, v.y, v.z };
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) => Console.WriteLine($"{color} line {from} {to}");
        public static void DrawCube(Vector3 center, Vector3 size) => Console.WriteLine($"{color} cube {center} {size}");
    }

    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) => this.type = type;
    }

    public class SerializeField : Attribute { }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }
}
