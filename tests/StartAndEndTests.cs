/*
 * Tests for the start screen and the ending, using the SceneTest manager, player and input
 * helpers. Each test holds or releases the move stick, calls the player's Select and Exit, steps
 * frames, and then checks positions, canvas alphas, prompt text, mixer volume and the Quits count.
 * The fields keep the ending's canvases and mixer, which Ending creates, so that later assertions
 * can read them.
 */
using Entities;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using Xunit;

namespace Tests
{
    public class StartAndEndTests : SceneTest
    {
        private CanvasGroup _fade;
        private CanvasGroup _message;
        private AudioMixer _mixer;

        /// <summary>
        /// Places a narrative trigger at position. Its fade canvas and its "The end." message both
        /// start at alpha 0.
        /// </summary>
        private void Ending(Vector3 position)
        {
            var ending = Trigger<NarrativeTrigger>(1, position)
                .Set("_fadeOutCanvas", _fade = Canvas("", 0))
                .Set("_fadeCurve", Rise)
                .Set("_fadeSpeed", 1f)
                .Set("_mixer", _mixer = new AudioMixer())
                .Set("_fadeInMessage", _message = Canvas("The end.", 0));
            ending.gameObject.SetActive(true);
        }

        [Fact]
        public void StartTextNamesOnlyThePresentDevices()
        {
            Manager();
            var text = StartCanvas.GetComponentInChildren<TextMeshProUGUI>();
            Frames(1);
            Assert.Equal("Press Space or A to play.", text.text);
            // Both devices give "Space or A". Removing the gamepad leaves "Space". With neither
            // device present the text stays "Space", and a gamepad on its own names its south
            // button.
            Gamepad.current = null;
            Frames(1);
            Assert.Equal("Press Space to play.", text.text);
            Keyboard.current = null;
            Frames(1);
            Assert.Equal("Press Space to play.", text.text);
            Gamepad.current = new Gamepad();
            Frames(1);
            Assert.Equal("Press Button South to play.", text.text);
        }

        [Fact]
        public void StartCanvasFadesAlongTheCurveAfterCanFadeOut()
        {
            var ui = Manager().GetComponent<UiManager>();
            Frames(1);
            // After CanFadeOut the alpha is 0.6 at frame 10 and 0 by frame 30.
            ui.CanFadeOut();
            Frames(10);
            Assert.Equal(0.6f, StartCanvas.alpha, 3);
            Frames(20);
            Assert.Equal(0f, StartCanvas.alpha);
        }

        [Fact]
        public void FirstSelectUnlocksMovementAndFadesTheStartPrompt()
        {
            Manager();
            var player = Player();
            Move.Hold(new Vector2(1, 0));
            Frames(5);
            // Movement stays locked until the first Select, even while the stick is held.
            Assert.Equal(default, player.transform.position);
            player.Select(default);
            Frames(5);
            // Five frames at full stick give x = 0.2, which is 0.04 per frame.
            Assert.Equal(0.2f, player.transform.position.x, 3);
            Assert.True(StartCanvas.alpha < 1);
        }

        [Fact]
        public void HeldStickMovesOnXZEachFixedStepAndTurnsTheButterfly()
        {
            Manager();
            var player = Player(new Vector3(0, 3, 0));
            player.Select(default);
            Move.Hold(new Vector2(0.6f, -0.8f));
            Frames(10);
            // Each of the 10 frames moves 0.04 times the stick vector: 0.4 × 0.6 = 0.24 on x and
            // 0.4 × -0.8 = -0.32 on z, while y stays at 3.
            Assert.Equal(0.24f, player.transform.position.x, 3);
            Assert.Equal(3f, player.transform.position.y);
            Assert.Equal(-0.32f, player.transform.position.z, 3);
            // The butterfly's heading is atan2(0.6, -0.8), which is 143.13 degrees.
            Assert.Equal(143.13f, Butterfly.rotation.eulerAngles.y, 2);
            Move.Release();
            var released = player.transform.position;
            Frames(5);
            // Releasing the stick stops the player with no drift.
            Assert.Equal(released, player.transform.position);
        }

        [Fact]
        public void ExitQuits()
        {
            Player().Exit(default);
            Assert.Equal(1, Quits);
        }

        [Fact]
        public void SelectQuitsOnlyAfterTheEnding()
        {
            Manager();
            var player = Player();
            Ending(new Vector3(5, 0, 0));
            // The first Select starts the game, and the second does nothing before the ending is
            // reached, so Quits stays at 0.
            player.Select(default);
            player.Select(default);
            Frames(1);
            Assert.Equal(0, Quits);
            player.transform.position = new Vector3(5, 0, 0);
            Frames(1);
            player.Select(default);
            Assert.Equal(1, Quits);
        }

        [Fact]
        public void EndingStopsThePlayerDimsFadesTheSoundAndShowsHowToQuit()
        {
            Manager();
            var player = Player();
            Ending(new Vector3(0.5f, 0, 0));
            player.Select(default);
            Move.Hold(new Vector2(1, 0));
            Frames(1);
            var stopped = player.transform.position;
            // Once the ending triggers, the player stays put. The fade canvas is at about half
            // after 25 frames, and MasterVolume has not been set yet.
            Frames(24);
            Assert.Equal(stopped, player.transform.position);
            Assert.Equal(0.5f, _fade.alpha, 2);
            Assert.False(_mixer.GetFloat("MasterVolume", out _));
            // At 76 frames the screen is fully dark, the volume is between -3 and -2, and the
            // message is about half faded in.
            Frames(51);
            Assert.Equal(1f, _fade.alpha);
            _mixer.GetFloat("MasterVolume", out var volume);
            Assert.InRange(volume, -3f, -2f);
            Assert.InRange(_message.alpha, 0.4f, 0.6f);
            // By about 876 frames the volume has reached roughly -80, and the message shows the
            // quit hint.
            Frames(800);
            _mixer.GetFloat("MasterVolume", out volume);
            Assert.InRange(volume, -80.2f, -79.9f);
            Assert.Equal(1f, _message.alpha);
            var text = _message.GetComponentInChildren<TextMeshProUGUI>();
            Assert.Equal("The end. Space or A to quit.", text.text);
            // With the keyboard removed, the hint names only the gamepad button.
            Keyboard.current = null;
            Frames(1);
            Assert.Equal("The end. A to quit.", text.text);
        }
    }
}
