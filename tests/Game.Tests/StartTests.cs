/*
 * Drives a fresh start through the host: the login click, the sync with the test server and the
 * tap into the opening CG, plus the paths for no server and a mismatched server version.
 */
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Starting the game: title, sign-in, server sync, tap to start; and the failed connection.</summary>
    public class StartTests
    {
        [Fact]
        public void SignInSyncWithServerAndTapIntoTheOpeningCG()
        {
            // Disposing the server at the end of the method kills its process, so each test starts
            // its own.
            using var server = new TestServer();
            var game = new TestGame();
            Assert.Contains("button BtnTapLogin", game.Show());

            game.Run("click BtnTapLogin");
            string screen = game.Show();
            Assert.Contains("点击屏幕开始", screen);
            Assert.DoesNotContain("发现新版本", screen);
            Assert.True(server.WaitFor("received Net_ReportProfile Player local-Player"));

            game.Run("tap");
            Assert.Equal((int)SceneLevel.OpeningCG, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void NoServerShowsConnectionFailedAndATapRetries()
        {
            var game = new TestGame();
            // No server runs yet, so the five-second wait lets the connection attempt fail before
            // the screen is read.
            game.Run("click BtnTapLogin", "wait 5");
            Assert.Contains("连接失败，点击屏幕重试", game.Show());

            using var server = new TestServer();
            game.Run("tap");
            Assert.Contains("点击屏幕开始", game.Show());
        }

        [Fact]
        public void ServerVersionDifferentFromTheGameShowsTheReminder()
        {
            // The extra arguments give the server a version the game is expected not to match.
            using var server = new TestServer("--version", "v0.2");
            var game = new TestGame();
            game.Run("click BtnTapLogin");
            Assert.Contains("发现新版本", game.Show());
        }
    }
}
