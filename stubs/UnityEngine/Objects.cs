// Stand-in for the Unity engine's scene objects and for the host's part of running them: no
// renderer, no physics response. Only what the game's scripts, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Only components are searched, so asking for a GameObject gives null here, unlike Unity,
        /// which finds game objects too.
        /// </summary>
        public static T FindFirstObjectByType<T>() where T : Object => All<T>().FirstOrDefault();

        internal static IEnumerable<T> All<T>() => GameObject.scene.SelectMany(g => g.components).OfType<T>();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public int layer;
        public Transform transform { get; }

        public GameObject()
        {
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        /// <summary>
        /// Only Awake is sent. Unity also sends OnEnable right after it.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Host.Send(component, "Awake");
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // This object first, then its children depth first.
        public T[] GetComponentsInChildren<T>() =>
            gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public sealed class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        private Quaternion localRotation = Quaternion.identity;

        // Setting the parent keeps the world pose.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        /// <summary>
        /// Transforms here carry no scale, so a parent's scale never stretches child positions, as
        /// it does in Unity.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public void LookAt(Transform target) => LookAt(target.position);

        // A zero look direction, or one along worldUp, leaves the rotation as it was.
        public void LookAt(Vector3 worldPosition, Vector3 worldUp = default)
        {
            if (worldUp.magnitude == 0f)
            {
                worldUp = Vector3.up;
            }
            Vector3 f = (worldPosition - position).normalized;
            Vector3 r = Vector3.Cross(worldUp, f).normalized;
            if (r.magnitude == 0f)
            {
                return;
            }
            rotation = Quaternion.Euler(Quaternion.EulerFromAxes(r, Vector3.Cross(f, r), f));
        }
    }

    public class Camera : Component
    {
        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
    }

    // An axis-aligned box of the given size, centred on its transform.
    public class BoxCollider : Component
    {
        /// <summary>
        /// The box stays axis-aligned when its transform turns and has no centre offset, where
        /// Unity's box turns and shifts with its transform.
        /// </summary>
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;
    }

    public static class Time
    {
        public static float deltaTime;
    }

    // The host's part: the calls Unity itself makes.
    public static class Host
    {
        public static void RunFrame(float dt)
        {
            Time.deltaTime = dt;
            var behaviours = Object.All<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            // Bodies move by their velocity once per rendered frame, with no gravity. Unity
            // instead steps them at its fixed timestep, pulls them down by default, and sends
            // FixedUpdate, which never happens here.
            foreach (var rb in Object.All<Rigidbody>())
            {
                rb.transform.position += rb.linearVelocity * dt;
            }
            behaviours.ForEach(b => Send(b, "Update"));
            behaviours.ForEach(b => Send(b, "LateUpdate"));
            Input.keysDown.Clear();
        }

        public static void ClearScene()
        {
            GameObject.scene.Clear();
            Input.axes.Clear();
            Input.keysDown.Clear();
        }

        // Unity calls these messages by name, private ones included.
        internal static void Send(Component c, string message)
        {
            c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(c, null);
        }
    }
}
