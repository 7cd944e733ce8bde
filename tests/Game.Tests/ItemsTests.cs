using System.Linq;
using System;
using InventoryRelated;
using Xunit;

namespace Game.Tests
{
    /// <summary>The bag and item details; coins and the money display.</summary>
    public class ItemsTests
    {
        static SaveItemElement Owned(int id, int count) => new SaveItemElement { itemId = id, itemCount = count };

        [Fact]
        public void TheBagShowsOwnedItemsAndASlotTapTogglesTheirDetails()
        {
            using var server = new TestServer();
            // (not Tuanzi's food, which he may eat at home meanwhile)
            var game = TestGame.InMainGame(edit: d => d.ownedItemElemList = new[] { Owned(3, 2), Owned(9, 1) });
            game.Run("click BtnBag");
            string screen = game.Show();
            Assert.Contains("panels open: PanelInventory", screen);
            Assert.Contains("button BtnSlot#1 [item_desk_lamp]", screen);
            Assert.Contains("button BtnSlot#2 [item_orange_soda]", screen);
            Assert.DoesNotContain("BtnSlot#3", screen);
            Assert.Contains("text ItemCount: 2", screen);
            Assert.Equal(12, UnityEngine.Object.FindObjectsOfType<InventorySlot>().Length);

            game.Run("click BtnSlot#2");
            screen = game.Show();
            Assert.Contains("text ItemName: 橘子汽水", screen);
            Assert.Contains("text ItemPrice: 15", screen);
            Assert.Contains("PanelItemDetails", screen);

            game.Run("click BtnSlot#2");
            Assert.DoesNotContain("PanelItemDetails", game.Show());
        }

        [Fact]
        public void TheCoinAtHomeAddsItsCoinsAndTheNextWaitsForItsCooldown()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame(coins: 500);
            game.GoTo("Home");
            Assert.Contains("object CoinPack(Clone)", game.Show());

            game.Run("tap CoinPack(Clone)");
            string screen = game.Show();
            Assert.Contains("coins: 600", screen);
            Assert.Contains("text CoinNum: 100", screen);
            Assert.DoesNotContain("CoinPack", screen);
            Assert.Contains("text TextCoinWaitTime: 60m", screen);

            game.Run("wait 2");
            screen = game.Show();
            Assert.Contains("text TextCoins: 600", screen);
            Assert.DoesNotContain("CoinNum:", screen);
        }

        [Fact]
        public void TheCoinIsNotReadyBeforeItsCooldown()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame(edit: d => d.lastActionTimes[TimeActionIdx.LastCoinCollectionTime] = DateTime.Now.AddMinutes(-30));
            game.Run("click BtnMap");
            Assert.Matches("text TextCoinWaitOnMap: 3[01]m", game.Show());
            game.Run("click BtnBackground");
            game.GoTo("Home");
            string screen = game.Show();
            Assert.DoesNotContain("CoinPack", screen);
            Assert.Matches("text TextCoinWaitTime: 3[01]m", screen);
        }
    }
}

namespace Game.Tests
{
    /// <summary>The beach retailer, for a player whose beach opening is done (the beach story then runs it by its schedule).</summary>
    public class RetailerTests
    {
        static readonly int[] SmallThings = { 4, 7, 8, 9, 10 };

        static TestGame AtTheBeach(int coins, System.Action<SaveLoadRelated.GameSaveData> edit = null)
        {
            var game = TestGame.InMainGame(coins: coins, edit: d => { d.eventStatusList[Host.Scenes.StoryScene.EventBeachOpening] = 10; edit?.Invoke(d); });
            game.GoTo("Beach");
            return game;
        }

        static int SpotState(int i) => SaveLoadRelated.GameSaveManager.Instance.InquireEventStatus(Host.Scenes.MainGameScene.EventFirstRetailerSpot + i);

        [Fact]
        public void ThreeGoodsAreOnDisplayAndBuyingOneTakesTheCoinsPutsItInTheBagAndSellsOutTheSpot()
        {
            using var server = new TestServer();
            var game = AtTheBeach(coins: 500);
            string screen = game.Show();
            Assert.Contains("object Goods(Clone)#3", screen);
            var ids = new[] { SpotState(0), SpotState(1), SpotState(2) };
            Assert.All(ids, id => Assert.Contains(id, SmallThings));
            Assert.Equal(3, ids.Distinct().Count());

            game.Run("tap Goods(Clone)#1");
            screen = game.Show();
            var item = ItemPoolManager.Instance.GetOneItemByID(ids[0]);
            Assert.Contains("text ItemName: " + item.ItemNameInGame, screen);
            Assert.Contains("button BtnBuy", screen);

            game.Run("click BtnBuy");
            screen = game.Show();
            Assert.Contains($"coins: {500 - item.BuyPrice}", screen);
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(item.ItemID));
            Assert.Equal(-1, SpotState(0));
            Assert.DoesNotContain("Goods(Clone)#3", screen);
            Assert.True(UnityEngine.GameObject.Find("SoldOut1") != null);
        }

        [Fact]
        public void BuyingWithoutEnoughCoinsIsRefused()
        {
            using var server = new TestServer();
            var game = AtTheBeach(coins: 10);
            game.Run("tap Goods(Clone)#1");
            Assert.Contains("金币不够", game.Show());
            Assert.Equal("button BtnBuy does not respond", game.Run("click BtnBuy"));
            Assert.Contains("coins: 10", game.Show());
            Assert.Empty(PlayerDataManager.Instance.MyInventory.MyItemElemList);
        }

        [Fact]
        public void GoodsComeBackFromTheirSavedStatesWhenNoRefreshIsDue()
        {
            using var server = new TestServer();
            var game = AtTheBeach(coins: 100, edit: d =>
            {
                d.eventStatusList[21] = 9; d.eventStatusList[22] = -1; d.eventStatusList[23] = 4;
                d.lastActionTimes[TimeActionIdx.LastBeachRetailerRefreshTime] = System.DateTime.Now;
            });
            var shown = UnityEngine.Object.FindObjectOfType<RetailerCtrl>().GoodsAtSceneList.Select(g => g.LinkedItem.ItemID);
            Assert.Equal(new[] { 9, 4 }, shown);
            Assert.True(UnityEngine.GameObject.Find("SoldOut2") != null);
        }
    }
}
