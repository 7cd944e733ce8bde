/*
 * Drives the game through scripted commands and checks its text screen for the handbook blog. An
 * entry brought by an event waits until the next sub-scene switch, then pops up with today's date.
 * A tap sends it into the handbook and shows a reminder dot, which opening the handbook clears,
 * and the entry is read back from the save after a restart. A second test starts from a save whose
 * day update lies a day back. A third drives the blog editor scene on a bare host.
 */
using System;
using BlogRelated;
using Xunit;
using static Host.Scenes.BlogScene;

namespace Game.Tests
{
    /// <summary>The handbook's blog: entries activated by events and by new game days, the pop-up, the reminder dot, the save.</summary>
    public class BlogTests
    {
        /// <summary>
        /// Builds a pre-activated list holding one waiting entry, in the shape the edit callback
        /// writes into the save.
        /// </summary>
        static SaveBlogElem[] PreActivated(int id) => new[] { new SaveBlogElem { blogId = id } };

        [Fact]
        public void ATalksEventBringsItsEntryWhichPopsUpGoesIntoTheHandbookAndStaysAfterARestart()
        {
            // Each test starts its own TestServer, and the using declaration disposes it when the
            // test ends.
            using var server = new TestServer();
            var game = TestGame.InMainGame();
            game.GoTo("Yard");
            game.TapOn("Tuanzi");
            // Plays the event out: wait two seconds, pick the first choice, tap on. The entry is
            // then active but must not pop up yet.
            game.Run("wait 2", "click BtnChoice1", "tap");
            Assert.DoesNotContain("BlogText", game.Show());
            // at the next sub-scene switch it pops up; a tap sends it into the handbook, which shows the reminder dot
            game.GoTo("Home");
            string screen = game.Show();
            Assert.Contains("text BlogText: 和团子一起喝了茶，茶有点烫，但很香。", screen);
            // Year, month and day are joined without leading zeros, the same form the screen
            // prints for BlogDate and the handbook line.
            string today = $"{DateTime.Now.Year}-{DateTime.Now.Month}-{DateTime.Now.Day}";
            Assert.Contains("text BlogDate: " + today, screen);
            game.Run("tap");
            screen = game.Show();
            Assert.Contains("handbook reminder dot", screen);
            Assert.Contains($"handbook blog {TeaBlog} ({today}): 和团子一起喝了茶", screen);
            game.Run("click BtnHandbook");
            screen = game.Show();
            Assert.DoesNotContain("handbook reminder dot", screen);
            Assert.Contains("text BlogText: 和团子一起喝了茶，茶有点烫，但很香。", screen);
            game.Run("click BtnBackground", "quit");

            // A second game on the same data path stands for a restart: the entry must come back
            // from the save as already read, so without the dot.
            var again = TestGame.InMainGame(dataPath: game.DataPath);
            Assert.Contains($"handbook blog {TeaBlog} ({today})", again.Show());
            Assert.DoesNotContain("handbook reminder dot", again.Show());
        }

        [Fact]
        public void ANewGameDayBringsTheNextDailyEntryAloneAndAnEntryWhoseConditionsFailStaysWaiting()
        {
            using var server = new TestServer();
            // yesterday's play left the tea entry waiting, though the tea event is not set
            var game = TestGame.InMainGame(edit: d =>
            {
                // A day-update time one day back makes this start count as a new game day.
                d.lastActionTimes[TimeActionIdx.LastXdayUpdateTime] = DateTime.Now.AddDays(-1);
                d.preActivatedBlogList = PreActivated(TeaBlog);
            });
            string screen = game.Show();
            Assert.Contains("text BlogText: 搬到团子的小岛的第一天。", screen);
            Assert.DoesNotContain("新年快乐", screen);
            game.Run("tap");
            game.GoTo("Yard");
            screen = game.Show();
            Assert.Contains($"handbook blog {DayZeroBlog}", screen);
            // The tea event was never set, so the waiting tea entry neither enters the handbook
            // nor pops up, while the daily entry does.
            Assert.DoesNotContain($"handbook blog {TeaBlog}", screen);
            Assert.DoesNotContain("BlogText: 和团子", screen);
        }
    

        [Fact]
        public void TheBlogEditorStoresTheEditedLayoutAndRebuildsAPageFromItWithTheBlogsText()
        {
            var host = new Host.GameHost();
            // No TestServer here: the editor scene runs on its own host, and each key goes in its
            // own Run call before the screen is read.
            host.Start("blog-editor");
            host.Run("key Space");
            host.Run("key G");
            string screen = host.Show();
            Assert.Contains("type 1 order 10 at (-150.00, 300.00, 0.00)", screen);
            Assert.Contains("type 3 order 12 at (0.00, -200.00, 0.00)", screen);
            Assert.Contains("rebuilt blog 1 (hidden: True): SampleDate(Clone) at (-150.00, 300.00, 0.00) \"2021-10-20\", " +
                "SampleText(Clone) at (0.00, 100.00, 0.00) \"搬到团子的小岛的第一天。院子里有竹子，家里有金币罐，一切都是新的。\", SampleImage(Clone) at (0.00, -200.00, 0.00) [blog_photo_yard]", screen);
        }
    }
}
