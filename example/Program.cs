/*
 * Runs the game's scripts without a window. BuildScene creates the scene's main objects inactive,
 * sets their serialized fields, and then activates them in creation order so each Awake sees
 * filled fields. Main then steps one frame and reads standard input line by line. Run turns each
 * line into a change to an input action, a device or a scene object, then steps one frame of 0.02
 * s, or a counted number of frames for wait. Print then reports the player, the canvases, the
 * screen glow, the panel colour, the music and the mixer volume, all read back from the
 * components. The loop ends at the end of input or once Application.quitting has set _quit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Entities;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;

namespace Example
{
    /// <summary>
    /// Plays the host's part: builds the scene as the game's would hold it, then turns each line of
    /// standard input into what a device or a scene event would do, running frames of 0.02 s.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed at start and whenever Run rejects a line; perma takes a 1-based screen number
        /// from 1 to 4.
        /// </summary>
        private const string Commands = "commands: select, exit, move X Y, release, wait SECONDS, keyboard, gamepad, alert, perma N";
        /// <summary>
        /// Property IDs that Glow and Print read back; a property nothing has written reads as
        /// zero.
        /// </summary>
        private static readonly int EmitRate = Shader.PropertyToID("_EmitRate");
        private static readonly int EmitColour = Shader.PropertyToID("_BackgroundEmitColour");
        /// <summary>
        /// Linear from 0 to 1 over one unit of time, shared by the floor screens' emit-rate curve
        /// and the ending's fade curve.
        /// </summary>
        private static readonly AnimationCurve Rise = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        /// <summary>
        /// The move and release commands hold and release this action directly, and Player reads
        /// the same action through the reference made in BuildScene.
        /// </summary>
        private static readonly InputAction Move = new InputAction();
        /// <summary>
        /// Only objects made through Inactive, in creation order; BuildScene prints and activates
        /// them in this order, so Awake runs on Manager first and Ending last.
        /// </summary>
        private static readonly List<GameObject> Scene = new List<GameObject>();
        /// <summary>
        /// The four floor screens in build order, two small then two large; perma N and the screens
        /// line both use index N-1.
        /// </summary>
        private static readonly List<FloorScreen> FloorScreens = new List<FloorScreen>();
        private static CanvasGroup _startCanvas;
        private static CanvasGroup _fadeCanvas;
        private static CanvasGroup _message;
        private static AudioMixer _mixer;
        private static Player _player;
        private static Transform _butterfly;
        private static Block _block;
        private static WallPanel _panel;
        private static GameObject _calm;
        private static GameObject _storm;
        /// <summary>
        /// Set by Application.quitting; it ends the read loop and cuts a wait short.
        /// </summary>
        private static bool _quit;

        public static void Main()
        {
            // Invariant culture makes typed numbers parse with a dot and makes the F2 output use
            // one, whatever the machine's locale.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Both devices start present; the keyboard and gamepad commands toggle each between a
            // fresh instance and null.
            Keyboard.current = new Keyboard();
            Gamepad.current = new Gamepad();
            Application.quitting += () => _quit = true;
            BuildScene();
            // One frame before the first report, so each active behaviour's Start, FixedUpdate and
            // Update have run once.
            Engine.Step(0.02f);
            Console.WriteLine(Commands);
            Print();
            string line;
            while (!_quit && (line = Console.ReadLine()) != null)
            {
                // Runs of spaces are dropped, so "move  1   0" gives three words; an empty line
                // gives no words and Run rejects it.
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (Run(words))
                {
                    Print();
                }
                else
                {
                    Console.WriteLine(Commands);
                }
            }
        }

        private static bool Run(string[] words)
        {
            // Every accepted command advances one frame unless wait sets another count.
            var frames = 1;
            switch (words.FirstOrDefault())
            {
                case "select":
                    _player.Select(default);
                    break;
                case "exit":
                    _player.Exit(default);
                    break;
                // Both coordinates must parse as floats, or the guard fails, the line falls
                // through to default and is rejected. For example, "move 0 1" holds (0, 1) until
                // release.
                case "move" when words.Length == 3 && float.TryParse(words[1], out var x) && float.TryParse(words[2], out var y):
                    // Holding again while already held only changes the value; the started event
                    // fires on the first hold only.
                    Move.Hold(new Vector2(x, y));
                    break;
                case "release":
                    Move.Release();
                    break;
                case "wait" when words.Length == 2 && float.TryParse(words[1], out var seconds) && seconds >= 0:
                    // Seconds become whole frames of 0.02 s: wait 1 gives 50 frames, and wait 0
                    // gives none, so it just prints the state again.
                    frames = (int)MathF.Round(seconds / 0.02f);
                    break;
                case "keyboard":
                    // Toggles between a fresh keyboard and null, so the scripts can see the device
                    // appear or disappear.
                    Keyboard.current = Keyboard.current == null ? new Keyboard() : null;
                    break;
                case "gamepad":
                    Gamepad.current = Gamepad.current == null ? new Gamepad() : null;
                    break;
                case "alert":
                    // Print's panel field reads the result from the left panel's second material.
                    _panel.TriggerAlert(new Color(1, 0, 0));
                    break;
                // N is 1-based and checked against the list, so an out-of-range number is rejected
                // rather than indexing past the end.
                case "perma" when words.Length == 2 && int.TryParse(words[1], out var n) && n >= 1 && n <= FloorScreens.Count:
                    FloorScreens[n - 1].PermaActivateScreen();
                    break;
                default:
                    return false;
            }
            // Stepping stops as soon as a quit fires, even in the middle of a wait.
            for (var i = 0; i < frames && !_quit; i++)
            {
                Engine.Step(0.02f);
            }
            return true;
        }

        private static void Print()
        {
            // Heading is the y Euler angle stored on the butterfly's rotation.
            var position = _player.transform.position;
            Console.WriteLine($"player ({position.x:F2}, {position.y:F2}, {position.z:F2}) heading {_butterfly.rotation.eulerAngles.y:F0}");
            Console.WriteLine($"start \"{_startCanvas.GetComponentInChildren<TextMeshProUGUI>().text}\" alpha {_startCanvas.alpha:F2}");
            Console.WriteLine("screens " + string.Join(" | ", FloorScreens.Select((s, i) => $"{i + 1}: {Glow(s)}")));
            // GetComponentInChildren searches the object itself first, then its children in the
            // order they were added; the panel has no renderer of its own, so this reads Panel
            // left.
            var colour = _panel.GetComponentInChildren<MeshRenderer>().materials[1].GetColor(EmitColour);
            // Names the calm object while it is active, otherwise the storm object.
            Console.WriteLine($"block {Glow(_block)} | panel ({colour.r:F1}, {colour.g:F1}, {colour.b:F1}) | audio {(_calm.activeSelf ? _calm : _storm).name}");
            // If nothing has set MasterVolume yet, GetFloat fails and volume stays 0, printed as
            // 0.0 dB.
            _mixer.GetFloat("MasterVolume", out var volume);
            Console.WriteLine($"fade {_fadeCanvas.alpha:F2} | MasterVolume {volume:F1} dB | message \"{_message.GetComponentInChildren<TextMeshProUGUI>().text}\" alpha {_message.alpha:F2} | quit {(_quit ? "yes" : "no")}");
        }

        private static string Glow(Component mesh)
        {
            // Reads slot 1 of the first renderer on the object or its children: a screen's own
            // renderer, or the block's Block mesh. Reading materials gives each unread material
            // the renderer's own copy named with " (Instance)", so an untouched slot prints "Glass
            // (Instance)".
            var material = mesh.GetComponentInChildren<MeshRenderer>().materials[1];
            return $"{material.name} {material.GetFloat(EmitRate):F2}";
        }

        // Serialized fields are set while each object is inactive, as a loaded scene has them.
        private static void BuildScene()
        {
            var manager = Inactive("Manager", new Vector3(0, 0, 0), "Manager");
            manager.AddComponent<GameplayManager>()
                .Set("_emptySmallScreenMaterial", new Material { name = "Empty small" })
                .Set("_emptyLargeScreenMaterial", new Material { name = "Empty large" })
                .Set("_smallScreenMaterials", new List<Material> { new Material { name = "Moss" }, new Material { name = "Coral" } })
                .Set("_largeScreenMaterials", new List<Material> { new Material { name = "Aurora" }, new Material { name = "Tide" } })
                .Set("_smallEmptyCounter", 1)
                .Set("_largeEmptyCounter", 1);
            // _startCanvas is assigned inside the call so Print can read it back; the canvas
            // starts with empty text at alpha 1, and the fade curve runs from 1 down to 0.
            manager.AddComponent<UiManager>()
                .Set("_startCanvas", _startCanvas = Canvas("Start canvas", "", 1))
                .Set("_fadeSpeed", 2f)
                .Set("_fadeCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0)));

            // A Rigidbody plus a non-trigger SphereCollider makes the player the only body the
            // engine tests against trigger spheres in this scene.
            var player = Inactive("Player", new Vector3(0, 0, 0), "Player");
            player.AddComponent<Rigidbody>();
            player.AddComponent<SphereCollider>();
            _butterfly = Child(player.transform, "Butterfly").transform;
            _player = player.AddComponent<Player>()
                .Set("_moveAction", InputActionReference.Create(Move))
                .Set("_butterfly", _butterfly);

            // Screens 1 and 2 are small, at x = 2 and x = 4; screens 3 and 4 are large, at z = 3
            // and z = 6. Each has radius 1, so the player must come within 1 unit of a centre to
            // enter it.
            for (var i = 0; i < 4; i++)
            {
                var small = i < 2;
                var screen = Trigger(small ? "Small floor screen" : "Large floor screen", new Vector3(small ? 2 + 2 * i : 0, 0, small ? 0 : 3 * i - 3), 1);
                Mesh(screen);
                FloorScreens.Add(screen.AddComponent<FloorScreen>()
                    .Set("_isSmallScreen", small)
                    .Set("_emitRateCurve", Rise)
                    .Set("_fadeSpeed", 1f));
            }

            // No trigger collider, so the wall screen never receives trigger messages.
            var wallScreen = Inactive("Wall screen", new Vector3(-3, 1, 0));
            Mesh(wallScreen);
            wallScreen.AddComponent<WallScreen>();

            // The panel itself gets no renderer; each of its two children gets one.
            var panel = Inactive("Wall panel", new Vector3(0, 1, -4));
            Mesh(Child(panel.transform, "Panel left"));
            Mesh(Child(panel.transform, "Panel right"));
            _panel = panel.AddComponent<WallPanel>()
                .Set("_minScrollSpeed", 0.5f)
                .Set("_maxScrollSpeed", 1.5f)
                .Set("_defaultColour", new Color(0, 0.5f, 1));

            // Radius 6 centred at x = 12: moving along x from the origin, the player enters it at
            // x = 6.
            var block = Trigger("Block", new Vector3(12, 0, 0), 6);
            Mesh(Child(block.transform, "Block mesh"));
            _block = block.AddComponent<Block>();

            // Made directly rather than through Inactive, so both start active and are neither
            // listed nor printed; storm is then switched off, leaving calm as the active one.
            _calm = new GameObject("Calm music");
            _storm = new GameObject("Storm music");
            _storm.SetActive(false);
            // Radius 1 at x = -6, so on the z = 0 line the player is inside between x = -7 and x =
            // -5.
            Trigger("Audio trigger", new Vector3(-6, 0, 0), 1).AddComponent<AudioTrigger>()
                .Set("_toActivate", _storm)
                .Set("_toDeactivate", _calm);

            // Radius 1 at z = -10; the fade and message canvases start hidden at alpha 0.
            Trigger("Ending", new Vector3(0, 0, -10), 1).AddComponent<NarrativeTrigger>()
                .Set("_fadeOutCanvas", _fadeCanvas = Canvas("Fade canvas", "", 0))
                .Set("_fadeCurve", Rise)
                .Set("_fadeSpeed", 1f)
                .Set("_mixer", _mixer = new AudioMixer())
                .Set("_fadeInMessage", _message = Canvas("Message canvas", "The butterfly rests.", 0));

            foreach (var gameObject in Scene)
            {
                var where = gameObject.transform.position;
                // Only trigger spheres are printed with a radius; the player's sphere is a plain
                // collider.
                var trigger = gameObject.TryGetComponent<SphereCollider>(out var sphere) && sphere.isTrigger ? $", trigger radius {sphere.radius}" : "";
                Console.WriteLine($"{gameObject.name} at ({where.x}, {where.y}, {where.z}){trigger}");
                // Activating only after all fields are set runs each Awake once, in creation
                // order.
                gameObject.SetActive(true);
            }
        }

        private static GameObject Inactive(string name, Vector3 position, string tag = "Untagged")
        {
            var gameObject = new GameObject(name) { tag = tag };
            gameObject.transform.position = position;
            // Deactivated before any component is added, so AddComponent does not run Awake before
            // the fields are set.
            gameObject.SetActive(false);
            Scene.Add(gameObject);
            return gameObject;
        }

        private static GameObject Trigger(string name, Vector3 position, float radius)
        {
            var gameObject = Inactive(name, position);
            var sphere = gameObject.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = radius;
            return gameObject;
        }

        private static GameObject Child(Transform parent, string name)
        {
            var child = new GameObject(name);
            child.transform.parent = parent;
            return child;
        }

        private static MeshRenderer Mesh(GameObject gameObject)
        {
            var renderer = gameObject.AddComponent<MeshRenderer>();
            // Slot 0 holds Frame and slot 1 holds Glass; Glow and Print read slot 1.
            renderer.materials = new[] { new Material { name = "Frame" }, new Material { name = "Glass" } };
            return renderer;
        }

        private static CanvasGroup Canvas(string name, string text, float alpha)
        {
            // The canvas object and its Text child are active at once and stay outside Scene;
            // neither holds a behaviour.
            var canvas = new GameObject(name).AddComponent<CanvasGroup>();
            canvas.alpha = alpha;
            Child(canvas.transform, "Text").AddComponent<TextMeshProUGUI>().text = text;
            return canvas;
        }
    }
}
