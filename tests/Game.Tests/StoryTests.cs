/*
 * Plays story events end to end through the host and checks them by the screen text, item counts
 * and event states read back from the save manager. Each test starts the test server first, then
 * either a brand-new game or one loaded from a save with the opening done and edited for that
 * test. Restarts with different saves take the place of waiting for game days to pass. Event
 * states are small integers per event id: -1 where a story has reset, 10 where it is finished,
 * other values for steps and branches.
 */
using System;
using Xunit;
using static Game.Tests.TestGame;
using static Host.Scenes.StoryScene;

namespace Game.Tests
{
    /// <summary>The story steps: the beach opening and Lulu's rewarded ad.</summary>
    public class StoryTests
    {
        [Fact]
        public void ANewGamePlaysTheYardIntroAndTheHomeTutorialThroughToTheOpeningsEnd()
        {
            using var server = new TestServer();
            var game = new TestGame();
            // A TestGame built without a save path gets an empty temporary data folder, so this is
            // a new game: login, tap, two slides, a confirm, and the waits the transitions need.
            game.Run("click BtnTapLogin", "tap", "wait 1", "click BtnNextSlide", "wait 1", "click BtnNextSlide", "wait 1", "click BtnConfirm", "wait 2");
            // the yard intro: Tuanzi wakes to the day, PingPang brings gifts and goes, the gate's tutorial leads home
            game.Run("wait 1.5");
            Assert.Contains("text BubbleText: 今天天气真好……咦，那边好像有人？", game.Show());
            game.Run("tap", "wait 2");
            Assert.Contains("text BubbleText: 你们好呀，我是乒乓！", game.Show());
            game.Run("tap", "wait 1", "tap", "wait 3");
            string screen = game.Show();
            Assert.Contains("text BubbleText: 乒乓一下子就不见了……", screen);
            // PingPang leaves the scene once the gift is handed over; item 1 is the gift counted
            // in the next assert.
            Assert.DoesNotContain("npc PingPang", screen);
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(1));
            game.Run("tap", "wait 1", "tap", "wait 2");
            Assert.Contains("tutorial spotlight on GateToHome", game.Show());
            game.Run("tap GateToHome", "wait 2");
            // The yard intro reaches 10, its finished state, only after the tap on the gate moves
            // the player home.
            Assert.Equal(10, Event(EventYardIntro));

            // the home tutorial, each step shown by the spotlight and ended by the player's action
            Assert.Contains("text BubbleText: 啊……睡得真香。你就是新来的朋友吧？", game.Show());
            game.Run("tap", "wait 1", "tap", "wait 1");
            Assert.Contains("tutorial spotlight on TutorialCoinSpot", game.Show());
            game.Run("tap CoinPack(Clone)", "wait 2");
            Assert.Contains("coins: 100", game.Show());
            game.Run("tap", "wait 1", "tap", "wait 1");
            Assert.Contains("tutorial spotlight on BtnDecoMode", game.Show());
            game.Run("click BtnDecoMode");
            Assert.Contains("tutorial spotlight on BtnBag", game.Show());
            game.Run("click BtnBag");
            Assert.Contains("tutorial spotlight on TutorialFirstSlot", game.Show());
            // Places the bag's first slot on tile 6_2, taps screen point (540, 1700), then leaves
            // deco mode with BtnDecoDone.
            game.Run("drag BtnSlot#1 Tile_6_2", "tap 540 1700", "click BtnDecoDone", "wait 2");
            Assert.Contains("text BubbleText: 真好看！", game.Show());
            game.Run("tap", "wait 1", "tap", "wait 1");
            Assert.Contains("tutorial spotlight on BtnMap", game.Show());
            game.Run("click BtnMap");
            Assert.Contains("tutorial spotlight on MapNodeYard", game.Show());
            game.Run("click MapNodeYard", "wait 2");
            game.TapOn("Tuanzi");
            game.Run("wait 1", "tap", "wait 1");
            // the first day's blog entry pops up; into the handbook with it, and the opening is done
            Assert.Contains("text BlogText: 搬到团子的小岛的第一天。", game.Show());
            // While the blog entry is on screen the opening sits at 9; the tap that files it into
            // the handbook takes it to 10 and brings the handbook button.
            Assert.Equal(9, Event(EventOpening));
            game.Run("tap", "wait 2");
            screen = game.Show();
            Assert.Equal(10, Event(EventOpening));
            Assert.Contains("handbook blog 1", screen);
            Assert.Contains("button BtnHandbook", screen);
        }

        [Fact]
        public void WatchingLulusAdGivesThreeHundredCoinsOnceAndTheServerGetsTheReport()
        {
            using var server = new TestServer();
            // Starting with 100 coins makes the reward visible as 100 + 300 = 400.
            var game = TestGame.InMainGame(coins: 100);
            game.GoTo("Yard");
            game.TapOn("Lulu");
            game.Run("wait 2", "click BtnChoice1", "wait 1");
            Assert.Contains("text BubbleText: 太好了，马上开始！", game.Show());
            // the talk ends; the ad loads behind its loading page, plays, and Lulu thanks the player
            game.Run("tap", "wait 1");
            Assert.Contains("text BubbleText: 谢谢你看完！这是你的300金币。", game.Show());
            Assert.True(server.WaitFor("received Net_ReportAdPlayed"));
            game.Run("tap", "wait 2");
            string screen = game.Show();
            Assert.Contains("coins: 400", screen);
            Assert.DoesNotContain("npc Lulu", screen);
            // 6 is the ad talk's done state during the cooldown; the next test starts from it.
            Assert.Equal(6, Event(EventAdTalk));
            // until the next half day she stays away
            game.GoTo("Home");
            game.GoTo("Yard");
            Assert.DoesNotContain("npc Lulu", game.Show());
            Assert.Contains("coins: 400", game.Show());
        }

        [Fact]
        public void LuluIsBackOnceHerCooldownHasPassed()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame(edit: d =>
            {
                // A save with the ad talk done and the last ad played a day ago, so by the time it
                // loads the cooldown has passed.
                d.eventStatusList[EventAdTalk] = 6;
                d.lastActionTimes[TimeActionIdx.LastParkAdPlayedTime] = DateTime.Now.AddDays(-1);
            });
            game.GoTo("Yard");
            Assert.Contains("npc Lulu", game.Show());
            // The load resets the ad talk to -1, which puts Lulu back in the yard with her opening
            // line.
            Assert.Equal(-1, Event(EventAdTalk));
            game.TapOn("Lulu");
            game.Run("wait 2");
            Assert.Contains("text BubbleText: 你好！可以帮我看一段广告吗？看完送你300金币。", game.Show());
        }
    

        [Fact]
        public void TheBeachOpeningWelcomesThePlayerHandsOverTheGiftAndOpensTheRetailer()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame(coins: 100);
            game.GoTo("Beach");
            game.Run("wait 2");
            string screen = game.Show();
            Assert.Contains("text BubbleText: 欢迎来到海滩！那边的小摊今天送你一碗海鲜面，去领吧。", screen);
            // Goods #1 on the stall holds the noodles; another of the stall's goods is used below
            // to test the spotlight.
            Assert.Contains("object Goods(Clone)#1 [item_seafood_noodles]", screen);
            game.Run("tap");
            Assert.Contains("tutorial spotlight on TutorialGiftSpot", game.Show());
            // the spotlight's dark boards take a tap outside its hole: another of the stall's goods does not open
            game.Run("tap Goods(Clone)#2");
            screen = game.Show();
            Assert.DoesNotContain("text ItemName", screen);
            Assert.Contains("tutorial spotlight on TutorialGiftSpot", screen);
            game.Run("tap Goods(Clone)#1");
            screen = game.Show();
            Assert.Contains("text ItemName: 海鲜面", screen);
            Assert.Contains("tutorial spotlight on BtnBuy", screen);
            game.Run("click BtnBuy", "wait 1");
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(GiftItemId));
            Assert.Contains("text BubbleText: 领到了吗？团子最爱吃海鲜面了。", game.Show());
            game.Run("tap", "wait 1", "tap");
            Assert.Contains("panels open: PanelWelcome", game.Show());
            // the welcome page closes: home, where Tuanzi eats the gift; the retailer now goes by its schedule
            game.Run("click BtnBackground", "wait 2");
            screen = game.Show();
            Assert.Contains("sub-scene: 0 (Home)", screen);
            Assert.Contains("npc Tuanzi at (-1.50, -1.00), anim eat_noodles", screen);
            Assert.Equal(0, PlayerDataManager.Instance.GetTheCountsOfCertainItem(GiftItemId));
            Assert.Equal(10, Event(EventBeachOpening));
            // Back on the beach the stall follows its schedule: a new clone #3, no talk running
            // and no noodles on offer.
            game.GoTo("Beach");
            screen = game.Show();
            Assert.Contains("object Goods(Clone)#3", screen);
            Assert.DoesNotContain("talking", screen);
            Assert.DoesNotContain("item_seafood_noodles", screen);
        }
    

        [Fact]
        public void TheGooGooTalksBranchFollowsWhetherThePlayerHasALaunchBox()
        {
            using var server = new TestServer();
            // Both branches run in one test with one server; each pass starts its own game from a
            // fresh save, with the launch box owned or the inventory list left null.
            foreach (bool hasBox in new[] { false, true })
            {
                var game = TestGame.InMainGame(edit: d => d.ownedItemElemList = hasBox ? new[] { new InventoryRelated.SaveItemElement { itemId = LaunchBoxItemId, itemCount = 1 } } : null);
                // Jumbo and Tiny both wait at the shop: the story is on once the shop is entered again
                game.GoTo("Shop");
                game.GoTo("Home");
                game.GoTo("Shop");
                Assert.Equal(0, Event(EventGooGoo));
                game.TapOn("Jumbo");
                game.Run("wait 2");
                string screen = game.Show();
                Assert.Contains("text BubbleText: 我们在等商店开门呢。", screen);
                // With the box, choice 1 shows it and the event goes to 1; without it, choice 1
                // asks about opening time, there is no choice 2, and the event goes to 2.
                if (hasBox)
                {
                    Assert.Contains("button BtnChoice1: 我有个弹射盒，要看看吗？", screen);
                    game.Run("click BtnChoice1", "wait 1");
                    Assert.Contains("text BubbleText: 哇，弹射盒！我们一起玩吧！", game.Show());
                    Assert.Equal(1, Event(EventGooGoo));
                }
                else
                {
                    Assert.Contains("button BtnChoice1: 商店几点开门呀？", screen);
                    Assert.DoesNotContain("BtnChoice2", screen);
                    game.Run("click BtnChoice1", "wait 1");
                    Assert.Contains("text BubbleText: 好像要等到中午呢。", game.Show());
                    Assert.Equal(2, Event(EventGooGoo));
                }
            }
        }

        [Fact]
        public void BaobaoGivesAWindBellAndTheDroneWakesAPhaseAfterItsDaysHavePassed()
        {
            using var server = new TestServer();
            // the drone was talked to on game day 0 in its phase 0; it is game day 1 now
            var game = TestGame.InMainGame(edit: d =>
            {
                // Event 10 holds the game day, here 1; WriteOpeningDone set the day-update time to
                // now, so no new day starts on this load.
                d.eventStatusList[EventBeachOpening] = 10;
                d.eventStatusList[10] = 1;
                d.eventStatusList[EventDronePhase] = 0;
                d.eventStatusList[EventDroneLastTalkDay] = 0;
            });
            // By the time the main game is up, the drone has moved from phase 0 to 1, a day having
            // passed since the day-0 talk, and its last talk day is cleared to -1.
            Assert.Equal(1, Event(EventDronePhase));
            Assert.Equal(-1, Event(EventDroneLastTalkDay));
            game.GoTo("Beach");
            game.TapOn("Drone");
            game.Run("wait 2");
            Assert.Contains("text BubbleText: 嘀嘀！（无人机摇摇晃晃地飞了起来）", game.Show());
            game.Run("tap");
            Assert.Equal(1, Event(EventDroneLastTalkDay));
            // in phase 1 it waits two game days after that talk: on day 2 it is not awake yet
            game = TestGame.InMainGame(edit: d =>
            {
                d.eventStatusList[EventBeachOpening] = 10;
                d.eventStatusList[10] = 2;
                d.eventStatusList[EventDronePhase] = 1;
                d.eventStatusList[EventDroneLastTalkDay] = 1;
            });
            // Phase 1 waits two game days after the talk on day 1, so nothing moves before day 3:
            // on day 2 both phase and talk day stay at 1.
            Assert.Equal(1, Event(EventDronePhase));
            Assert.Equal(1, Event(EventDroneLastTalkDay));

            // The test looks for Baobao in the yard up to hour 11 of the real clock and on the
            // beach after it, so the sub-scene depends on when the test runs.
            game.GoTo(DateTime.Now.Hour <= 11 ? "Yard" : "Beach");
            game.TapOn("Baobao");
            game.Run("wait 2", "tap", "wait 2");
            Assert.Contains("text BubbleText: 这个风铃送给你，挂在窗边会叮叮响。", game.Show());
            // One of item 6, the gift, is now in the inventory, and the Baobao event is at 2.
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(6));
            Assert.Equal(2, Event(EventBaobao));
            // the item brings its blog entry, shown at the next sub-scene switch
            game.Run("tap");
            game.GoTo("Home");
            Assert.Contains("text BlogText: 宝宝送的风铃挂在了窗边，风一吹就叮叮响。", game.Show());
        }
    

        [Fact]
        public void PingPangsSauceTalkOffersTheSaucesOwnedAndADayLaterGivesBambooRice()
        {
            using var server = new TestServer();
            // Only the red sauce is owned, so the offer lists it as choice 1, with the decline as
            // choice 2 and no third.
            var game = TestGame.InMainGame(edit: d => d.ownedItemElemList = new[] { new InventoryRelated.SaveItemElement { itemId = RedSauceItemId, itemCount = 1 } });
            game.GoTo("Home");
            game.TapOn("PingPang");
            game.Run("wait 1", "tap", "wait 2");
            string screen = game.Show();
            Assert.Contains("text BubbleText: 你有辣酱吗？我给你推荐一种。", screen);
            Assert.Contains("button BtnChoice1: 红辣酱怎么样？", screen);
            Assert.Contains("button BtnChoice2: 我没有辣酱。", screen);
            Assert.DoesNotContain("BtnChoice3", screen);
            game.Run("click BtnChoice1", "wait 1");
            Assert.Contains("text BubbleText: 红辣酱配竹筒饭最好吃！借我尝尝，明天告诉你。", game.Show());
            Assert.Equal(1, Event(EventSauce));
            // The sauce is handed over, leaving 0, and the sauce day records game day 0, the day
            // of the talk.
            Assert.Equal(0, PlayerDataManager.Instance.GetTheCountsOfCertainItem(RedSauceItemId));
            Assert.Equal(0, Event(EventSauceDay));

            // a restart the same game day: the gift waits
            TestGame.InMainGame(edit: d => { d.eventStatusList[10] = 1; d.eventStatusList[EventSauce] = 1; d.eventStatusList[EventSauceDay] = 1; });
            Assert.Equal(1, Event(EventSauce));

            // the next game day
            var nextDay = TestGame.InMainGame(edit: d => { d.eventStatusList[10] = 1; d.eventStatusList[EventSauce] = 1; d.eventStatusList[EventSauceDay] = 0; });
            Assert.Equal(3, Event(EventSauce));
            nextDay.GoTo("Home");
            nextDay.TapOn("PingPang");
            nextDay.Run("wait 2");
            Assert.Contains("text BubbleText: 昨天的辣酱真好吃！这个竹筒饭送你。", nextDay.Show());
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(4));
            Assert.Equal(10, Event(EventSauce));
        }
    }
}
