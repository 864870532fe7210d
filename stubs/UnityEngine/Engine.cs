// Stand-in for the Unity engine's player loop: the host steps frames; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<(IEnumerator Routine, int Frame, MonoBehaviour Owner)> Coroutines = new List<(IEnumerator, int, MonoBehaviour)>();
        private static readonly HashSet<(Collider Trigger, Collider Other)> Overlaps = new HashSet<(Collider, Collider)>();
        private static int _frame;
        internal static float Clock;

        /// <summary>
        /// One frame: Start where due, FixedUpdate on the fixed step, trigger messages, Update, then
        /// the waiting coroutines.
        /// </summary>
        public static void Step(float deltaTime)
        {
            _frame++;
            foreach (var behaviour in ActiveBehaviours().Where(b => !b.Started))
            {
                behaviour.Started = true;
                behaviour.Send("Start");
            }
            Time.deltaTime = Time.fixedDeltaTime;
            // Runs exactly once per step whatever deltaTime is; Unity runs FixedUpdate as many
            // times as whole fixed steps fit in the frame.
            Send("FixedUpdate");
            Triggers();
            Time.deltaTime = deltaTime;
            Send("Update");
            Clock += deltaTime;
            foreach (var waiting in Coroutines.ToList())
            {
                var ready = waiting.Routine.Current is WaitForSecondsRealtime wait ? Clock >= wait.Until : waiting.Frame < _frame;
                if (ready)
                {
                    Coroutines.Remove(waiting);
                    StartCoroutine(waiting.Routine, waiting.Owner);
                }
            }
        }

        /// <summary>
        /// Drops the scene, its coroutines and overlaps, as loading a new scene would.
        /// </summary>
        public static void Reset()
        {
            GameObject.All.Clear();
            Coroutines.Clear();
            Overlaps.Clear();
        }

        internal static void StartCoroutine(IEnumerator routine, MonoBehaviour owner)
        {
            if (routine.MoveNext())
            {
                Coroutines.Add((routine, _frame, owner));
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner) => Coroutines.RemoveAll(c => c.Owner == owner);

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            return GameObject.All.Where(o => o.activeSelf).SelectMany(o => o.Components.OfType<MonoBehaviour>()).ToList();
        }

        private static void Send(string message)
        {
            foreach (var behaviour in ActiveBehaviours())
            {
                behaviour.Send(message);
            }
        }

        // A sphere trigger and a body overlap while their distance is at most the sphere's radius.
        private static void Triggers()
        {
            var active = GameObject.All.Where(o => o.activeSelf).ToList();
            var bodies = active.Where(o => o.GetComponent<Rigidbody>() != null).Select(o => o.GetComponent<Collider>()).Where(c => c != null).ToList();
            foreach (var trigger in active.SelectMany(o => o.Components.OfType<SphereCollider>()).Where(c => c.isTrigger).ToList())
            {
                foreach (var other in bodies.Where(b => b.gameObject != trigger.gameObject))
                {
                    var inside = Vector3.Distance(trigger.transform.position, other.transform.position) <= trigger.radius;
                    var wasInside = inside ? !Overlaps.Add((trigger, other)) : Overlaps.Remove((trigger, other));
                    if (inside || wasInside)
                    {
                        trigger.gameObject.SendMessage(!inside ? "OnTriggerExit" : wasInside ? "OnTriggerStay" : "OnTriggerEnter", other);
                    }
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 and read-only here; in Unity fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float Until;

        public WaitForSecondsRealtime(float time)
        {
            // Counts from the stepped clock, which advances by each frame's deltaTime; Unity's
            // WaitForSecondsRealtime counts real, unscaled time.
            Until = Engine.Clock + time;
        }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }
}
