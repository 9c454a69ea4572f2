// Stand-in for Unity: the objects, components and loop that the scripts and the example call,
// written from those calls. Engine.Step does the engine's loop, one fixed step at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Only a null reference is false here; Unity also gives false for a destroyed object.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null;
    }

    public class GameObject : Object
    {
        public string name;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake is called here; Unity calls Awake as the component is added.
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // The script methods are private, so the loop finds them by name.
        internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class Transform : Component
    {
        /// <summary>
        /// Assigning this keeps the local pose, so the world pose follows the new parent; Unity's
        /// setter keeps the world pose.
        /// </summary>
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.Euler(0, 0, 0);

        public Vector3 position
        {
            get => parent ? parent.position + parent.rotation * localPosition : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Matrix4x4 localToWorldMatrix => new Matrix4x4 { rotation = rotation, position = position };
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any first camera counts; Unity's main needs the MainCamera tag.
        /// </summary>
        public static Camera main => Engine.All<Camera>().FirstOrDefault();
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public class ScriptableObject : Object
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    public static class Time
    {
        /// <summary>
        /// The fixed step in Update too, where Unity gives the frame's time.
        /// </summary>
        public static float deltaTime => Engine.fixedStep;
    }

    public static class Engine
    {
        public const float fixedStep = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();

        // Every component of the type in the scene.
        internal static IEnumerable<T> All<T>() => objects.SelectMany(o => o.components).OfType<T>();

        // One fixed step: Start on each script not yet started, FixedUpdate on each, the physics
        // step, then Update on each.
        public static void Step()
        {
            List<MonoBehaviour> scripts = All<MonoBehaviour>().ToList();
            foreach (MonoBehaviour script in scripts.Where(s => !s.started))
            {
                script.started = true;
                script.Call("Start");
            }
            scripts.ForEach(s => s.Call("FixedUpdate"));
            Physics.Simulate();
            scripts.ForEach(s => s.Call("Update"));
        }

        // Empties the scene.
        public static void Clear() => objects.Clear();
    }
}
