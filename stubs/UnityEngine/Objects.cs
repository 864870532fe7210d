// Stand-in for the Unity engine: objects, components and the messages the engine sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            All.Add(this);
        }

        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return All.FirstOrDefault(o => o.activeSelf && o.tag == tag);
        }

        // Awake runs when the object is first active, so a host can set serialized fields first.
        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is sent and coroutines keep running when the object is
            // deactivated; Unity sends those messages and stops the object's coroutines.
            activeSelf = value;
            if (value)
            {
                foreach (var behaviour in Components.OfType<MonoBehaviour>().ToList())
                {
                    behaviour.Awaken();
                }
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            if (activeSelf)
            {
                (component as MonoBehaviour)?.Awaken();
            }
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        internal void SendMessage(string message, params object[] args)
        {
            foreach (var behaviour in Components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Send(message, args);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        /// <summary>
        /// Includes children whatever their active state; Unity's default skips inactive ones.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            return transform.SelfAndDescendants().SelectMany(t => t.gameObject.Components.OfType<T>()).ToArray();
        }
    }

    public class Transform : Component
    {
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();

        /// <summary>
        /// Positions are independent of one another: moving a parent does not move its children,
        /// unlike Unity's world position.
        /// </summary>
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; }

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?._children.Remove(this);
                _parent = value;
                _parent?._children.Add(this);
            }
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            return _children.SelectMany(c => c.SelfAndDescendants()).Prepend(this);
        }
    }

    public class MonoBehaviour : Component
    {
        private bool _awoken;
        internal bool Started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine, this);

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        internal void Awaken()
        {
            if (!_awoken)
            {
                _awoken = true;
                Send("Awake");
            }
        }

        // Messages are called by name, private or not, as the engine calls them.
        internal void Send(string message, params object[] args)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
}
