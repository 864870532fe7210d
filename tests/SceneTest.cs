/*
 * Base class for scene tests. xUnit creates a fresh instance for each test, so the constructor
 * clears the stubbed engine, restores both devices and starts counting Application.quitting calls,
 * and Dispose unhooks that count. The helpers set serialized fields on an inactive object before
 * activating it, as the example host does. All tests share the static engine, devices and event,
 * so the assembly attribute turns off parallel runs. A test builds the objects it needs, then
 * calls Frames to step the engine.
 */
using System;
using System.Collections.Generic;
using Entities;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test builds its own scene as a loaded one would have it: fields set, then objects
    /// activated, then frames stepped.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        /// <summary>
        /// Property ID that Emission reads back from slot 1.
        /// </summary>
        protected static readonly int EmitRate = Shader.PropertyToID("_EmitRate");
        protected static readonly AnimationCurve Rise = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        /// <summary>
        /// Fall runs from 1 down to 0 over one unit and is used as the start canvas fade curve;
        /// Rise runs the other way.
        /// </summary>
        protected static readonly AnimationCurve Fall = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        /// <summary>
        /// Belongs to each instance, so a hold from one test never carries into the next; Player
        /// hands it to the player through a reference.
        /// </summary>
        protected readonly InputAction Move = new InputAction();
        protected CanvasGroup StartCanvas;
        protected Transform Butterfly;
        /// <summary>
        /// Counts quitting events during this test only.
        /// </summary>
        protected int Quits;

        protected SceneTest()
        {
            // Clears the objects, coroutines and overlaps left by the previous test; the clock,
            // the frame count and the shader IDs keep their values.
            Engine.Reset();
            Keyboard.current = new Keyboard();
            // Renames the south button to A, so the gamepad's label differs from the stub default
            // "Button South".
            Gamepad.current = new Gamepad { buttonSouth = { displayName = "A" } };
            // Removed again in Dispose, so the static event does not keep handlers from earlier
            // tests.
            Application.quitting += OnQuit;
        }

        public void Dispose() => Application.quitting -= OnQuit;

        private void OnQuit() => Quits++;

        protected static void Frames(int count)
        {
            // Each step is 0.02 s, so Frames(50) covers one second of Update time.
            for (var i = 0; i < count; i++)
            {
                Engine.Step(0.02f);
            }
        }

        /// <summary>
        /// Deactivated before components are added, so Awake waits until the caller has set the
        /// fields and activates the object.
        /// </summary>
        protected static GameObject Inactive(string name, string tag = "Untagged", Vector3 position = default)
        {
            var gameObject = new GameObject(name) { tag = tag };
            gameObject.transform.position = position;
            gameObject.SetActive(false);
            return gameObject;
        }

        protected static CanvasGroup Canvas(string text, float alpha)
        {
            var canvas = new GameObject("Canvas").AddComponent<CanvasGroup>();
            canvas.alpha = alpha;
            var child = new GameObject("Text");
            child.transform.parent = canvas.transform;
            child.AddComponent<TextMeshProUGUI>().text = text;
            return canvas;
        }

        /// <summary>
        /// Reads slot 1; the first read gives the renderer its own copy of that material.
        /// </summary>
        protected static float Emission(MeshRenderer renderer) => renderer.materials[1].GetFloat(EmitRate);

        protected static MeshRenderer Mesh(GameObject gameObject)
        {
            var renderer = gameObject.AddComponent<MeshRenderer>();
            renderer.materials = new[] { new Material { name = "Frame" }, new Material { name = "Screen" } };
            return renderer;
        }

        /// <summary>
        /// Both empty counters default to 0, with one small and one large material. The manager is
        /// activated here, so its Awake runs before that of any object a test makes after calling
        /// this.
        /// </summary>
        protected GameObject Manager(int smallCounter = 0, int largeCounter = 0)
        {
            var manager = Inactive("Manager", "Manager");
            manager.AddComponent<GameplayManager>()
                .Set("_emptySmallScreenMaterial", new Material { name = "EmptySmall" })
                .Set("_emptyLargeScreenMaterial", new Material { name = "EmptyLarge" })
                .Set("_smallScreenMaterials", new List<Material> { new Material { name = "Small" } })
                .Set("_largeScreenMaterials", new List<Material> { new Material { name = "Large" } })
                .Set("_smallEmptyCounter", smallCounter)
                .Set("_largeEmptyCounter", largeCounter);
            manager.AddComponent<UiManager>()
                .Set("_startCanvas", StartCanvas = Canvas("Press to play.", 1))
                .Set("_fadeSpeed", 2f)
                .Set("_fadeCurve", Fall);
            manager.SetActive(true);
            return manager;
        }

        /// <summary>
        /// Tagged Player, with a Rigidbody and a plain SphereCollider, so the engine treats it as
        /// the body that trigger spheres test against; its butterfly child is kept in Butterfly.
        /// </summary>
        protected Player Player(Vector3 position = default)
        {
            var gameObject = Inactive("Player", "Player", position);
            gameObject.AddComponent<Rigidbody>();
            gameObject.AddComponent<SphereCollider>();
            Butterfly = new GameObject("Butterfly").transform;
            Butterfly.parent = gameObject.transform;
            var player = gameObject.AddComponent<Player>()
                .Set("_moveAction", InputActionReference.Create(Move))
                .Set("_butterfly", Butterfly);
            gameObject.SetActive(true);
            return player;
        }

        /// <summary>
        /// The behaviour is added while the object is still inactive and the object is never
        /// activated here, so the caller must set its fields and call SetActive(true), or its Awake
        /// and frame messages never run.
        /// </summary>
        protected static T Trigger<T>(float radius, Vector3 position = default) where T : MonoBehaviour, new()
        {
            var gameObject = Inactive(typeof(T).Name, position: position);
            var sphere = gameObject.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = radius;
            return gameObject.AddComponent<T>();
        }
    }
}
