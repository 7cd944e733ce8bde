/*
 * Checks the main scene through TestGame. It covers a swipe that flings the camera and settles it
 * back inside each sub-scene's right bound, the map and settings panels, and the background button
 * that closes them. It also covers travel to another sub-scene by map node and back by gate. Two
 * helpers parse the sub-scene index and the camera x out of the text from Show. Subscene is
 * internal so other tests can read the index too.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main game: sub-scenes, camera drag within bounds, main panels, travel by map and gate.</summary>
    public class MainGameTests
    {
        /// <summary>
        /// Right camera bound for each sub-scene, indexed by the number Subscene parses; index 1
        /// gives 8.
        /// </summary>
        static readonly float[] RightBound = { 4f, 8f, 3f, 10f };

        /// <summary>
        /// The pattern matches a single digit, so only indices 0 to 9 parse.
        /// </summary>
        internal static int Subscene(string screen) => int.Parse(Regex.Match(screen, @"sub-scene: (\d)").Groups[1].Value);
        /// <summary>
        /// Invariant culture makes "." parse as the decimal point on any machine locale.
        /// </summary>
        static float CameraX(string screen) => float.Parse(Regex.Match(screen, @"camera x: (-?[\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);

        [Fact]
        public void ASwipeFlingsTheCameraWhichStaysWithinTheSubscenesBounds()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame();
            string screen = game.Show();
            Assert.Equal(0f, CameraX(screen));
            float right = RightBound[Subscene(screen)];

            // a swipe lifts while the finger moves: the camera flings on past the finger's 300 px (192 px a unit)
            game.Run("drag 800 300 500 300");
            float moved = CameraX(game.Show());
            // The finger moves 300 px, which is about 1.56 units at 192 px a unit. The fling must
            // carry the camera past that, but never more than 6 units beyond the right bound.
            Assert.True(moved > 300f / 192f && moved <= right + 6f, "camera at " + moved);

            // Four swipes of 900 px each push hard against the right edge to test the soft margin.
            for (int i = 0; i < 4; i++) game.Host.Run("drag 1000 300 100 300");
            Assert.True(CameraX(game.Show()) <= right + 6f, "past the soft margin");
            game.Run("wait 5");
            float settled = CameraX(game.Show());
            // After five seconds the camera must settle between 0.2 below and 0.1 above the bound;
            // for sub-scene 1 that is 7.8 to 8.1.
            Assert.InRange(settled, right - 0.2f, right + 0.1f);
        }

        [Fact]
        public void MapPanelOpensWithTheMarkerAndTheBackgroundClosesIt()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame();
            string[] names = Host.Scenes.MainGameScene.SubsceneNames;
            int here = Subscene(game.Show());

            game.Run("click BtnMap");
            string screen = game.Show();
            Assert.Contains("panels open: PanelMap", screen);
            // The marker sits on the node named after the current sub-scene.
            Assert.Contains("map marker: MapNode" + names[here], screen);

            // Clicking settings while the map is open leaves only PanelSettings listed.
            game.Run("click BtnSettings");
            Assert.Contains("panels open: PanelSettings", game.Show());

            game.Run("click BtnBackground");
            screen = game.Show();
            Assert.Contains("panels open: none", screen);
            // The background button exists only while a panel is open.
            Assert.DoesNotContain("BtnBackground", screen);
        }

        [Fact]
        public void TravelByMapNodeAndBackByGate()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame();
            string[] names = Host.Scenes.MainGameScene.SubsceneNames;
            int here = Subscene(game.Show());
            // Picks a different sub-scene: 0 when at 1, otherwise 1.
            int next = here == 1 ? 0 : 1;

            game.Run("click BtnMap", "click MapNode" + names[here]);
            // Clicking the node of the current sub-scene neither travels nor closes the map.
            Assert.Equal(here, Subscene(game.Show()));
            Assert.Contains("panels open: PanelMap", game.Show());

            game.Run("click MapNode" + names[next]);
            string screen = game.Show();
            Assert.Equal(next, Subscene(screen));
            // Arriving by map resets the camera x to 0 and closes every panel.
            Assert.Equal(0f, CameraX(screen));
            Assert.Contains("panels open: none", screen);

            int gateTo = next == 0 ? 1 : 0;
            game.TapOn("GateTo" + names[gateTo]);
            Assert.Equal(gateTo, Subscene(game.Show()));
        }
    }
}
