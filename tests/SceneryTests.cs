/*
 * Tests for the scenery components, run through the SceneTest helpers. Each test builds its
 * objects and sets their private fields with Set while they are still inactive, then activates
 * them. It then advances whole frames and reads the renderers' materials and the objects' active
 * states. Emission and colour are read from material slot 1 of each renderer, and the two property
 * IDs below are cached once for those reads.
 */
using System.Linq;
using Entities;
using Extensions;
using Managers;
using UnityEngine;
using UnityEngine.Serialization;
using Xunit;

namespace Tests
{
    public class SceneryTests : SceneTest
    {
        private static readonly int EmitColour = Shader.PropertyToID("_BackgroundEmitColour");
        private static readonly int ScrollSpeed = Shader.PropertyToID("_ScrollSpeed");

        /// <summary>
        /// Creates count child objects under parent, gives each one a renderer through Mesh, and
        /// returns the renderers so that each child's material can be checked on its own.
        /// </summary>
        private static MeshRenderer[] Children(Component parent, int count)
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                var child = new GameObject("Child " + i);
                child.transform.parent = parent.transform;
                return Mesh(child);
            }).ToArray();
        }

        /// <summary>
        /// Builds a small floor screen with a wait of 0.5 and a fade speed of 1, using the Rise
        /// curve. The renderer is added before SetActive(true), so it already exists when the
        /// screen becomes active.
        /// </summary>
        private static FloorScreen FloorScreen(out MeshRenderer renderer)
        {
            var screen = Trigger<FloorScreen>(1)
                .Set("_isSmallScreen", true)
                .Set("_fadeWaitTime", 0.5f)
                .Set("_emitRateCurve", Rise)
                .Set("_fadeSpeed", 1f);
            renderer = Mesh(screen.gameObject);
            screen.gameObject.SetActive(true);
            return screen;
        }

        [Fact]
        public void ScreenMaterialsFollowEachCounterApart()
        {
            var manager = Manager(smallCounter: 2).GetComponent<GameplayManager>();
            // The picks ask for small, large, small, small, large, small, with smallCounter set to
            // 2.
            var picks = new[] { true, false, true, true, false, true }.Select(small => manager.GetRandomMaterial(small).name);
            // The small picks run EmptySmall, EmptySmall, Small, EmptySmall, while both large
            // picks are Large. The large requests in between leave the small sequence unchanged,
            // so each size keeps its own count.
            Assert.Equal(new[] { "EmptySmall", "Large", "EmptySmall", "Small", "Large", "EmptySmall" }, picks);
        }

        [Fact]
        public void FloorScreenGlowsWhileVisitedAndFadesAfterTheWait()
        {
            Manager();
            FloorScreen(out var renderer);
            // With the default counters the screen is given the lit Small material, and it starts
            // dark.
            Assert.Equal("Small (Instance)", renderer.materials[1].name);
            Assert.Equal(0f, Emission(renderer));
            var player = Player();
            Frames(25);
            Assert.Equal(0.5f, Emission(renderer), 2);
            Frames(30);
            // The player leaves after 55 frames inside.
            player.transform.position = new Vector3(0, 0, 5);
            Frames(20);
            // Twenty frames after leaving the screen is still fully lit, because the wait has not
            // yet run out.
            Assert.Equal(1f, Emission(renderer));
            Frames(10);
            // Ten frames later the fade has begun.
            Assert.InRange(Emission(renderer), 0.5f, 0.99f);
            player.transform.position = default;
            Frames(50);
            // Coming back relights the screen to full.
            Assert.Equal(1f, Emission(renderer));
            player.transform.position = new Vector3(0, 0, 5);
            Frames(100);
            // After 100 frames away the screen has faded all the way to zero.
            Assert.Equal(0f, Emission(renderer));
        }

        [Fact]
        public void PermaActivatedScreenStaysLitAndIgnoresThePlayer()
        {
            Manager();
            var screen = FloorScreen(out var renderer);
            var player = Player();
            Frames(5);
            // Once the screen is perma-activated, none of the later leaving and returning has any
            // effect.
            screen.PermaActivateScreen();
            Frames(100);
            player.transform.position = new Vector3(0, 0, 5);
            Frames(5);
            player.transform.position = default;
            Frames(5);
            player.transform.position = new Vector3(0, 0, 5);
            Frames(100);
            Assert.Equal(1f, Emission(renderer));
        }

        [Fact]
        public void WallScreenTakesItsMaterialDark()
        {
            // With largeCounter 1 the first large pick is EmptyLarge, so this wall takes a dark
            // material and has zero emission.
            Manager(largeCounter: 1);
            var wall = Inactive("Wall");
            var renderer = Mesh(wall);
            wall.AddComponent<WallScreen>();
            wall.SetActive(true);
            Assert.Equal("EmptyLarge (Instance)", renderer.materials[1].name);
            Assert.Equal(0f, Emission(renderer));
        }

        [Fact]
        public void BlockGlowsByThePlayersDistanceInsideItsSphere()
        {
            // The block sits at x = 10 and gets a size of 6. The test expects half glow at a
            // distance of 4, full glow at a distance of 2, and none at a distance of 10.
            var block = Trigger<Block>(6, new Vector3(10, 0, 0));
            var children = Children(block, 2);
            block.gameObject.SetActive(true);
            var player = Player(new Vector3(6, 0, 0));
            Frames(2);
            Assert.All(children, child => Assert.Equal(0.5f, Emission(child), 3));
            player.transform.position = new Vector3(10, 0, 2);
            Frames(1);
            Assert.All(children, child => Assert.Equal(1f, Emission(child), 3));
            player.transform.position = new Vector3(20, 0, 0);
            Frames(1);
            // Outside the sphere the emission is exactly zero on every child.
            Assert.All(children, child => Assert.Equal(0f, Emission(child)));
        }

        [Fact]
        public void WallPanelAlertsForTwoSecondsThenReturnsToItsColour()
        {
            var blue = new Color(0, 0, 1);
            var red = new Color(1, 0, 0);
            // The panel's idle scroll speed must stay within the range 3 to 4, and its idle colour
            // is blue.
            var panel = Inactive("Panel").AddComponent<WallPanel>()
                .Set("_minScrollSpeed", 3f)
                .Set("_maxScrollSpeed", 4f)
                .Set("_defaultColour", blue);
            var children = Children(panel, 2);
            panel.gameObject.SetActive(true);
            Frames(1);
            Assert.All(children, child => Assert.Equal(blue, child.materials[1].GetColor(EmitColour)));
            panel.TriggerAlert(red);
            // The alert changes the scroll speed at once, to a value between -2 and 2, without
            // waiting for a frame.
            Assert.All(children, child => Assert.InRange(child.materials[1].GetFloat(ScrollSpeed), -2f, 2f));
            Frames(95);
            // Ninety-five frames in, the panel still shows the alert colour. Ten frames later it
            // is back to blue, and the scroll speed is again within its idle range.
            Assert.All(children, child => Assert.Equal(red, child.materials[1].GetColor(EmitColour)));
            Frames(10);
            Assert.All(children, child => Assert.Equal(blue, child.materials[1].GetColor(EmitColour)));
            Assert.All(children, child => Assert.InRange(child.materials[1].GetFloat(ScrollSpeed), 3f, 4f));
        }

        [Fact]
        public void AudioTriggerSwapsItsObjectsForThePlayerOnly()
        {
            var calm = new GameObject("Calm");
            var storm = new GameObject("Storm");
            storm.SetActive(false);
            var trigger = Trigger<AudioTrigger>(1).Set("_toActivate", storm).Set("_toDeactivate", calm);
            trigger.gameObject.SetActive(true);
            // The moth has a Rigidbody and a collider but is not the player, so it must leave both
            // objects as they were.
            var moth = new GameObject("Moth");
            moth.AddComponent<Rigidbody>();
            moth.AddComponent<SphereCollider>();
            Frames(1);
            Assert.True(calm.activeSelf && !storm.activeSelf);
            Player();
            Frames(1);
            Assert.True(storm.activeSelf && !calm.activeSelf);
        }

        [Fact]
        public void CanvasGroupShowAndHide()
        {
            var canvas = Canvas("", 0.3f);
            canvas.Hide();
            // Hide sets the alpha to zero, turns off interaction and raycast blocking, and
            // deactivates the object. Show sets all four back.
            Assert.Equal((0f, false, false, false), (canvas.alpha, canvas.interactable, canvas.blocksRaycasts, canvas.gameObject.activeSelf));
            canvas.Show();
            Assert.Equal((1f, true, true, true), (canvas.alpha, canvas.interactable, canvas.blocksRaycasts, canvas.gameObject.activeSelf));
        }
    }
}
