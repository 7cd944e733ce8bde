/*
 * Drives the game through TestGame and mostly against a TestServer to check NPC talks. A tap on an
 * NPC opens a bubble with choices, and a picked choice sets an event status that Event reads back.
 * The save written on quit carries that status into the next start, where it changes which talk is
 * offered. Other tests check where NPCs stand by schedule or event state, Tuanzi eating bag food,
 * NPC state cards surviving a restart, and the deco-mode spot. They also check the collider the
 * npc-recorder host stores. Every check is a substring of the text from Show, so the printed
 * formats, such as positions with two decimals and "text Name: value", are what the tests depend
 * on.
 */
using System;
using System.Linq;
using InventoryRelated;
using Xunit;
using static Game.Tests.TestGame;
using static Host.Scenes.DialogueScene;

namespace Game.Tests
{
    /// <summary>Talks with NPCs (bubbles, choices, the events they set) and where the NPCs stand.</summary>
    public class DialogueTests
    {
        [Fact]
        public void TappingTuanziStartsATalkWhoseChoiceSetsAnEventThatTheSaveKeeps()
        {
            // The using declaration keeps the server alive for the whole test and disposes it when
            // the method returns.
            using var server = new TestServer();
            var game = TestGame.InMainGame();
            game.GoTo("Yard");
            Assert.Contains("npc Tuanzi at (-4.00, -1.50), anim stand", game.Show());
            game.TapOn("Tuanzi");
            // Two seconds of game time pass so the bubble, the name and both choices are on screen
            // before Show reads them.
            game.Run("wait 2");
            string screen = game.Show();
            Assert.Contains("text BubbleText: 你好呀！要不要一起喝杯茶？", screen);
            Assert.Contains("text NameText: 团子", screen);
            Assert.Contains("talking", screen);
            Assert.Contains("button BtnChoice1: 好呀，谢谢！", screen);
            Assert.Contains("button BtnChoice2: 不用啦。", screen);
            // The bag button is hidden while a talk runs. The check after the closing tap shows it
            // coming back.
            Assert.DoesNotContain("BtnBag", screen);

            game.Run("click BtnChoice1", "wait 1");
            screen = game.Show();
            Assert.Contains("text BubbleText: 给你，小心烫哦。", screen);
            Assert.DoesNotContain("BtnChoice", screen);
            // The first choice sets the tea event to 1 at once, before the talk is closed. The
            // next test shows the second choice leaving it at -1.
            Assert.Equal(1, Event(EventTeaWithTuanzi));
            // A tap after the last line ends the talk, which removes both the talking state and
            // the bubble.
            game.Run("tap");
            screen = game.Show();
            Assert.DoesNotContain("talking", screen);
            Assert.DoesNotContain("BubbleText", screen);
            Assert.Contains("button BtnBag", screen);

            // the event is in the save; with it the higher-priority talk is the one offered
            game.Run("quit");
            // Reusing the first game's DataPath makes this start load the save that "quit" wrote
            // there.
            var again = TestGame.InMainGame(dataPath: game.DataPath);
            again.Run("tap"); // the tea's blog entry pops up at the start: a tap sends it into the handbook
            again.GoTo("Yard");
            again.TapOn("Tuanzi");
            again.Run("wait 1");
            // A different opening line shows that the loaded event status made the game pick
            // another talk for Tuanzi.
            Assert.Contains("text BubbleText: 茶好喝吗？今天天气真好。", again.Show());
        }

        [Fact]
        public void APickedChoiceLeadsToItsOwnSequenceAndSetsNoOtherEvent()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame();
            game.GoTo("Yard");
            game.TapOn("Tuanzi");
            game.Run("wait 2", "click BtnChoice2", "wait 1");
            Assert.Contains("text BubbleText: 那下次再来喝吧。", game.Show());
            // Event still reads -1, so the second choice did not set the tea event.
            Assert.Equal(-1, Event(EventTeaWithTuanzi));
            game.Run("tap");
            game.TapOn("Tuanzi");
            game.Run("wait 1");
            // With no event set, a second tap offers the same opening question again.
            Assert.Contains("text BubbleText: 你好呀！要不要一起喝杯茶？", game.Show());
        }

        [Fact]
        public void NpcsStandWhereTheirScheduleSaysAndATalkWhoseConditionsFailIsNotOffered()
        {
            using var server = new TestServer();
            // Baobao: the yard until 11:59, the beach after (the beach opening, which places NPCs by itself, is done)
            string where = DateTime.Now.Hour <= 11 ? "Yard" : "Beach", elsewhere = where == "Yard" ? "Beach" : "Yard";
            // A status of 10 marks the beach opening as done, so its own NPC placement does not
            // decide where Baobao stands.
            var game = TestGame.InMainGame(edit: d => d.eventStatusList[Host.Scenes.StoryScene.EventBeachOpening] = 10);
            game.GoTo(elsewhere);
            Assert.DoesNotContain("npc Baobao", game.Show());
            game.GoTo(where);
            Assert.Contains("npc Baobao", game.Show());
            // PingPang has lent the player's sauce and waits for the next day: no talk of his holds until then
            var waiting = TestGame.InMainGame(edit: d => { d.eventStatusList[Host.Scenes.StoryScene.EventSauce] = 1; d.eventStatusList[Host.Scenes.StoryScene.EventSauceDay] = 0; });
            waiting.GoTo("Home");
            waiting.TapOn("PingPang");
            waiting.Run("wait 1");
            Assert.DoesNotContain("talking", waiting.Show());
            // The sauce status is still 1, so tapping PingPang ran no talk that changed it.
            Assert.Equal(1, Event(Host.Scenes.StoryScene.EventSauce));
        }

        [Fact]
        public void TuanziEatsFoodFromTheBagOncePerPeriod()
        {
            using var server = new TestServer();
            // The bag starts with two of the food item, so one meal leaves exactly one behind.
            var game = TestGame.InMainGame(edit: d => d.ownedItemElemList = new[] { new SaveItemElement { itemId = FoodItemId, itemCount = 2 } });
            game.GoTo("Home");
            // Entering Home shows Tuanzi eating, and the count below shows that this took one food
            // from the bag.
            Assert.Contains("npc Tuanzi at (-1.50, -1.00), anim eat", game.Show());
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(FoodItemId));
            game.GoTo("Yard");
            // Leaving and coming back within the same period must not take a second food.
            game.GoTo("Home");
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(FoodItemId));
        }

        [Fact]
        public void NpcPlacesAreSavedAndTheNextStartRestoresThem()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame();
            game.GoTo("Yard");
            // Cards joins each exported NPC state card into one "id/sub-scene/anim/x/sign" token,
            // so two snapshots compare as plain strings.
            string Cards() => string.Join(" ", DlgRelated.NpcGlobalManagerV2.Instance.ExportNpcStateCards()
                .Select(c => $"{c.NpcId}/{c.SubsceneId}/{c.GlobalAnimId}/{c.xGlobalId}/{c.isNegativeSign}"));
            // Tuanzi's whole screen line is kept, position and animation included, to be matched
            // verbatim after the restart.
            string before = Cards(), tuanzi = game.Show().Split('\n').First(l => l.Contains("npc Tuanzi"));
            game.Run("quit");

            var again = TestGame.InMainGame(dataPath: game.DataPath);
            again.GoTo("Yard");
            // The cards after reload equal those before quit, so the saved places were restored
            // rather than placed anew.
            Assert.Equal(before, Cards());
            Assert.Contains(tuanzi, again.Show());
        }

        [Fact]
        public void InDecoModeTuanziStepsAsideToHisDecoSpot()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame();
            game.GoTo("Yard");
            Assert.Contains("npc Tuanzi at (-4.00, -1.50)", game.Show());
            game.Run("click BtnDecoMode");
            // Entering deco mode moves Tuanzi from (-4.00, -1.50) to (-6.00, 0.50).
            Assert.Contains("npc Tuanzi at (-6.00, 0.50)", game.Show());
        }
    

        [Fact]
        public void TheNpcRecorderStoresTheDrawnColliderAndSpawnsASampleWithIt()
        {
            // GameHost is used directly, with no TestGame or TestServer, and started in the
            // "npc-recorder" mode.
            var host = new Host.GameHost();
            host.Start("npc-recorder");
            host.Run("key Space");
            host.Run("key Z");
            // After the two keys, the same four collider points must appear both on TuanziData and
            // on the spawned NpcSample clone.
            string screen = host.Show();
            Assert.Contains("npc data TuanziData: points (-0.40, 0.00) (0.40, 0.00) (0.30, 1.10) (-0.30, 1.10)", screen);
            Assert.Contains("spawned NpcSample(Clone) [npc_tuanzi]: points (-0.40, 0.00) (0.40, 0.00) (0.30, 1.10) (-0.30, 1.10)", screen);
        }
    }
}
