/*
 * Tests the flip-card mini-game by parsing the "cards:" line from Show, which lists each card as
 * name=face. AtTheStation starts a main game with 100 coins and opens the station panel. The tests
 * then start a round, remember the faces shown during the preview, and match or mismatch cards by
 * those names. They check the end text, the reward formula, the coin payout and the once-a-day
 * lock.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The flip-card mini-game at the yard's station, rewarded once a game day.</summary>
    public class MiniGameTests
    {
        /// <summary>The cards as `show` prints them: name -> face, "back" or "cleared".</summary>
        static (string card, string face)[] Cards(string screen) =>
            Regex.Match(screen, "cards: (.*)").Groups[1].Value.Split(' ').Select(c => (c.Split('=')[0], c.Split('=')[1])).ToArray();

        static TestGame AtTheStation()
        {
            // A known 100 coins lets the payout be checked as 100 plus the reward.
            var game = TestGame.InMainGame(coins: 100);
            game.GoTo("Yard");
            game.TapOn("MiniGameStation");
            Assert.Contains("PanelMiniGame", game.Show());
            return game;
        }

        [Fact]
        public void PlayAFullGameToTheRewardAndClaimIt()
        {
            using var server = new TestServer();
            var game = AtTheStation();
            game.Run("click BtnStartMiniGame");
            var faces = Cards(game.Show());
            Assert.All(faces, c => Assert.StartsWith("card_face_", c.face));
            // Every face appears on exactly two cards.
            Assert.All(faces.GroupBy(c => c.face), g => Assert.Equal(2, g.Count()));

            // After six seconds every card is face down, so the faces read before are the only way
            // to pair them.
            game.Run("wait 6");
            Assert.All(Cards(game.Show()), c => Assert.Equal("back", c.face));
            // Clicking the first and last card of each face group clears that pair.
            foreach (var pair in faces.GroupBy(c => c.face))
                game.Run("click " + pair.First().card, "click " + pair.Last().card);

            string screen = game.Show();
            Assert.Contains("text TextEndGame: 全部消除！", screen);
            int used = int.Parse(Regex.Match(screen, @"text TextTimeUsedValue: (\d+)").Groups[1].Value);
            int reward = int.Parse(Regex.Match(screen, @"text TextRewardValue: (\d+)").Groups[1].Value);
            // Reward is 50, plus 10 for each of the four pairs, plus 4 for each unused second of
            // 60. For example, 20 seconds used gives 50 + 40 + 160 = 250.
            Assert.Equal(50 + 4 * 10 + 4 * (60 - used), reward);

            game.Run("click BtnClaimReward");
            screen = game.Show();
            Assert.Contains($"coins: {100 + reward}", screen);
            Assert.DoesNotContain("PanelMiniGame", screen);

            game.TapOn("MiniGameStation");
            Assert.Contains("今天已经玩过了，明天再来吧", game.Show());
            // Run returns this text when a clicked button does not react, which here is the daily
            // lock.
            Assert.Equal("button BtnStartMiniGame does not respond", game.Run("click BtnStartMiniGame"));
        }

        [Fact]
        public void AMismatchTurnsBothBackAndTimeUpGivesFiftyAndTenAPair()
        {
            using var server = new TestServer();
            var game = AtTheStation();
            game.Run("click BtnStartMiniGame");
            var faces = Cards(game.Show());
            game.Run("wait 6");
            var a = faces[0];
            var other = faces.First(c => c.face != a.face);
            // other has a different face from a, and twin has the same face on another card.
            var twin = faces.First(c => c.face == a.face && c.card != a.card);

            game.Run("click " + a.card, "click " + other.card);
            var after = Cards(game.Show());
            // A mismatch turns both cards face down again.
            Assert.Equal("back", after.First(c => c.card == a.card).face);
            Assert.Equal("back", after.First(c => c.card == other.card).face);

            game.Run("click " + a.card, "click " + twin.card);
            Assert.Equal(2, Cards(game.Show()).Count(c => c.face == "cleared"));

            // 1800 frames run the round's clock out.
            game.Run("frames 1800");
            string screen = game.Show();
            Assert.Contains("text TextEndGame: 时间到！", screen);
            // With one pair cleared the reward is 50 + 10 = 60, with no time bonus, and the time
            // used shows the full 60.
            Assert.Contains("text TextRewardValue: 60", screen);
            Assert.Contains("text TextTimeUsedValue: 60", screen);
        }
    }
}
