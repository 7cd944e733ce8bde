/*
 * Checks what the save carries from one start to the next, and how pause and resume behave. One
 * test builds state in Home and the Yard, pauses, and starts again on the same DataPath. It then
 * compares coins, bag, placed furniture, time section, coin timer, handbook blog and the tea
 * event. Other tests start the Opening CG both from a damaged savedGames.pd and from a save made
 * before the opening tutorial is done. A resume in the main game shows a reconnect message until
 * the server answers, while one in the opening returns to the title.
 */
using System.Linq;
using InventoryRelated;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The save written on pause and quit and loaded at the next start; pause and resume with the server.</summary>
    public class SaveAndResumeTests
    {
        [Fact]
        public void APauseSavesCoinsBagDecorationTalksBlogsAndTimesAndTheNextStartLoadsThem()
        {
            using var server = new TestServer();
            // The bag holds one of item 1 and two of item 9.
            var game = TestGame.InMainGame(coins: 200, edit: d => d.ownedItemElemList = new[] { new SaveItemElement { itemId = 1, itemCount = 1 }, new SaveItemElement { itemId = 9, itemCount = 2 } });
            game.GoTo("Home");
            // Collecting the coin pack takes coins from 200 to 300. The piece in slot 1 is then
            // placed on tile 5,1 and deco mode is closed; the later count of 0 for item 1 shows it
            // left the bag.
            game.Run("tap CoinPack(Clone)", "click BtnDecoMode", "click BtnBag", "drag BtnSlot#1 Tile_5_1", "tap 540 1700", "click BtnDecoDone");
            // a finished talk, and the blog entry it brings (shown at the next switch, then sent into the handbook)
            game.GoTo("Yard");
            game.TapOn("Tuanzi");
            game.Run("wait 2", "click BtnChoice1", "tap");
            game.GoTo("Home");
            // This tap sends the blog entry shown at the switch into the handbook.
            game.Run("tap");
            string before = game.Show();
            string blog = System.Text.RegularExpressions.Regex.Match(before, @"handbook blog .*").Value;
            Assert.NotEmpty(blog);
            // The chair's whole line, facing included, is kept to be matched verbatim after
            // reload.
            string chair = System.Text.RegularExpressions.Regex.Match(before, @"piece Mov_wooden_chair\(Clone\) .* facing \S+ \S+").Value;
            Assert.NotEmpty(chair);
            int timeSection = SaveLoadRelated.GameSaveManager.Instance.InquireEventStatus(Host.Scenes.MainGameScene.EventTimeSection);
            // The pause writes the save that the next start reads.
            game.Run("pause");

            var again = TestGame.InMainGame(dataPath: game.DataPath);
            again.GoTo("Home");
            string after = again.Show();
            Assert.Contains("coins: 300", after);
            Assert.Contains(chair, after);
            Assert.Equal(0, PlayerDataManager.Instance.GetTheCountsOfCertainItem(1));
            Assert.Equal(2, PlayerDataManager.Instance.GetTheCountsOfCertainItem(9));
            Assert.Equal(timeSection, SaveLoadRelated.GameSaveManager.Instance.InquireEventStatus(Host.Scenes.MainGameScene.EventTimeSection));
            Assert.DoesNotContain("CoinPack", after);
            // After collection, the coin pack's wait timer shows 60m, and the reload keeps that.
            Assert.Contains("text TextCoinWaitTime: 60m", after);
            Assert.Contains(blog, after);
            Assert.Equal(1, SaveLoadRelated.GameSaveManager.Instance.InquireEventStatus(Host.Scenes.DialogueScene.EventTeaWithTuanzi));
        }

        [Fact]
        public void ADamagedSaveFileStartsANewGameWithoutACrash()
        {
            using var server = new TestServer();
            string dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dataPath);
            // The save file holds bytes that are not a save, which must lead to a new game rather
            // than a crash.
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(dataPath, "savedGames.pd"), System.Text.Encoding.UTF8.GetBytes("not a save file"));
            var game = new TestGame(dataPath);
            game.Run("click BtnTapLogin", "tap");
            Assert.Equal((int)SceneLevel.OpeningCG, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void ASaveIsNotLoadedBeforeTheOpeningTutorialIsDone()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame(coins: 777);
            game.Run("pause");
            // Between the two pauses, event 30 is set to 5 and saved again, yet the next start
            // still goes to the Opening CG.
            SaveLoadRelated.GameSaveManager.Instance.SetEventStatus(30, 5);
            game.Run("pause");

            var again = new TestGame(game.DataPath);
            again.Run("click BtnTapLogin", "tap");
            Assert.Equal((int)SceneLevel.OpeningCG, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void AResumeInTheMainGameWaitsForTheServerAndOneInTheOpeningGoesBackToTheTitle()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame();
            game.Run("wait 2", "pause", "resume");
            // Right after resume in the main game, the reconnect message shows. One more second
            // with the server removes it.
            Assert.Contains("正在重新连接服务器", game.Show());
            game.Run("wait 1");
            Assert.DoesNotContain("正在重新连接服务器", game.Show());

            var fresh = new TestGame();
            // paused as soon as the title is synced: the client still disconnects as the server asked, and the title offers its retry
            fresh.Run("click BtnTapLogin", "pause", "resume", "wait 3");
            // The title shows its retry message after the disconnect.
            Assert.Contains("连接失败，点击屏幕重试", fresh.Show());
            fresh.Run("tap");
            Assert.Contains("点击屏幕开始", fresh.Show());
            fresh.Run("tap");
            Assert.Equal((int)SceneLevel.OpeningCG, SceneManager.GetActiveScene().buildIndex);
            fresh.Run("pause", "resume", "wait 1");
            // A pause and resume during the Opening CG sends the game back to the title.
            Assert.Equal((int)SceneLevel.Title, SceneManager.GetActiveScene().buildIndex);
        }
    }
}
