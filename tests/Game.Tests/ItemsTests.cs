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
            // The count shown is the desk lamp's 2.
            Assert.Contains("text ItemCount: 2", screen);
            // Twelve slots always exist; only the filled ones are listed as buttons, which is why
            // there is no BtnSlot#3.
            Assert.Equal(12, UnityEngine.Object.FindObjectsOfType<InventorySlot>().Length);

            game.Run("click BtnSlot#2");
            screen = game.Show();
            Assert.Contains("text ItemName: 橘子汽水", screen);
            Assert.Contains("text ItemPrice: 15", screen);
            Assert.Contains("PanelItemDetails", screen);

            // A second tap on the same slot closes the details.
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
            // 500 coins plus the coin's 100 makes 600.
            Assert.Contains("coins: 600", screen);
            Assert.Contains("text CoinNum: 100", screen);
            Assert.DoesNotContain("CoinPack", screen);
            // Collecting starts a 60-minute cooldown.
            Assert.Contains("text TextCoinWaitTime: 60m", screen);

            game.Run("wait 2");
            screen = game.Show();
            Assert.Contains("text TextCoins: 600", screen);
            // After 2 s the gain popup is gone and only the total shows.
            Assert.DoesNotContain("CoinNum:", screen);
        }

        [Fact]
        public void TheCoinIsNotReadyBeforeItsCooldown()
        {
            using var server = new TestServer();
            // Collected 30 minutes ago, a 60-minute cooldown leaves 30 or 31 minutes, depending on
            // rounding and the time elapsed since.
            var game = TestGame.InMainGame(edit: d => d.lastActionTimes[TimeActionIdx.LastCoinCollectionTime] = DateTime.Now.AddMinutes(-30));
            game.Run("click BtnMap");
            Assert.Matches("text TextCoinWaitOnMap: 3[01]m", game.Show());
            game.Run("click BtnBackground");
            game.GoTo("Home");
            string screen = game.Show();
            Assert.DoesNotContain("CoinPack", screen);
            Assert.Matches("text TextCoinWaitTime: 3[01]m", screen);
        }

        [Fact]
        public void ItemDataWithATakenIdStillLoadsTheItemsAfterIt()
        {
            // The file is written among the loader's data and deleted in the finally block, so
            // other tests never load it.
            string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "XMLdata", "ItemData_TakenId.xml");
            System.IO.File.WriteAllText(file, "<ItemList><Item ItemName=\"a\" ItemPrice=\"1\"><Desc>A</Desc></Item><Item ItemName=\"b\" ItemPrice=\"2\"><Desc>B</Desc></Item>"
                + "<Item ItemID=\"7\" ItemName=\"c\" ItemPrice=\"3\"><Desc>C</Desc></Item></ItemList>");
            try
            {
                var loader = new XMLDataLoaderRelated.ItemXMLDataLoader();
                // Three items are written and the count is 2, yet the item after the first two, C
                // with ItemID 7, must still load.
                Assert.Equal(2, loader.LoadItemXMLData("ItemData_TakenId"));
                Assert.Equal("C", loader.GetItemXmlDataByID(7).ItemDescription);
            }
            finally { System.IO.File.Delete(file); }
        }
    }
}

namespace Game.Tests
{
    /// <summary>The beach retailer, for a player whose beach opening is done (the beach story then runs it by its schedule).</summary>
    public class RetailerTests
    {
        static TestGame AtTheBeach(int coins, System.Action<SaveLoadRelated.GameSaveData> edit = null)
        {
            // The beach opening is set first, so the given edit can still overwrite any status,
            // including that one.
            var game = TestGame.InMainGame(coins: coins, edit: d => { d.eventStatusList[Host.Scenes.StoryScene.EventBeachOpening] = 10; edit?.Invoke(d); });
            game.GoTo("Beach");
            return game;
        }

        /// <summary>
        /// Spot i (counted from 0) keeps its goods' item id in the event status at
        /// EventFirstRetailerSpot + i; it reads -1 once sold.
        /// </summary>
        static int SpotState(int i) => SaveLoadRelated.GameSaveManager.Instance.InquireEventStatus(Host.Scenes.MainGameScene.EventFirstRetailerSpot + i);

        [Fact]
        public void ThreeGoodsAreOnDisplayAndBuyingOneTakesTheCoinsPutsItInTheBagAndSellsOutTheSpot()
        {
            using var server = new TestServer();
            var game = AtTheBeach(coins: 500);
            string screen = game.Show();
            Assert.Contains("object Goods(Clone)#3", screen);
            var ids = new[] { SpotState(0), SpotState(1), SpotState(2) };
            // The three spots never show the same item.
            Assert.Equal(3, ids.Distinct().Count());
            // each spot offers its kinds: food and small things; furniture; papers, food and small things
            var offered = ids.Select(ItemPoolManager.Instance.GetOneItemByID).ToArray();
            Assert.All(offered, i => Assert.False(i.IsNotForSale));
            Assert.True(offered[0].IsFood || offered[0].IsOthers);
            Assert.True(offered[1].IsFloorFurniture || offered[1].IsCarpet);
            Assert.True(offered[2].IsSurfacePaper || offered[2].IsFood || offered[2].IsOthers);

            game.Run("tap Goods(Clone)#1");
            screen = game.Show();
            var item = ItemPoolManager.Instance.GetOneItemByID(ids[0]);
            Assert.Contains("text ItemName: " + item.ItemNameInGame, screen);
            Assert.Contains("button BtnBuy", screen);

            game.Run("click BtnBuy");
            screen = game.Show();
            // The price is taken from the item pool, so the test holds for whatever item was
            // drawn.
            Assert.Contains($"coins: {500 - item.BuyPrice}", screen);
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(item.ItemID));
            Assert.Equal(-1, SpotState(0));
            Assert.DoesNotContain("Goods(Clone)#3", screen);
            // Spot 0 shows as SoldOut1; the sign names are counted from 1.
            Assert.True(UnityEngine.GameObject.Find("SoldOut1") != null);
        }

        [Fact]
        public void APieceOfFurnitureAndAPaperAreBoughtAtTheStallIntoTheBag()
        {
            using var server = new TestServer();
            var game = AtTheBeach(coins: 300, edit: d =>
            {
                d.eventStatusList[21] = 7; d.eventStatusList[22] = Host.Scenes.DecoScene.DeskItemId; d.eventStatusList[23] = Host.Scenes.GameAssets.CheckedFloorItemId;
                d.lastActionTimes[TimeActionIdx.LastBeachRetailerRefreshTime] = System.DateTime.Now;
            });
            Assert.Contains("object Goods(Clone)#2 [item_desk_0]", game.Show());
            game.Run("tap Goods(Clone)#2");
            Assert.Contains("text ItemName: 书桌", game.Show());
            game.Run("click BtnBuy", "tap Goods(Clone)#2");
            Assert.Contains("text ItemName: 格子地板", game.Show());
            game.Run("click BtnBuy");
            // Both purchases together cost 240 coins: 300 - 60.
            Assert.Contains("coins: 60", game.Show());
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(Host.Scenes.DecoScene.DeskItemId));
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(Host.Scenes.GameAssets.CheckedFloorItemId));
        }

        [Fact]
        public void EveryItemWithAPriceComesUpAtSomeSpotAndShowsOnTheStallAndNoGiftDoes()
        {
            using var server = new TestServer();
            var game = AtTheBeach(coins: 100);
            var retailer = UnityEngine.Object.FindObjectOfType<RetailerCtrl>();
            // goodsSpots is private and read by name; renaming it breaks this test.
            var spots = (RetailerCtrl.RetailerGoodsSpot[])typeof(RetailerCtrl).GetField("goodsSpots", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(retailer);
            var offered = new System.Collections.Generic.HashSet<Item>();
            // Each spot draws 300 times so that every priced item comes up at least once.
            for (int n = 0; n < 300; n++)
                foreach (var spot in spots) offered.Add(ItemPoolManager.Instance.GenerateOneRandomRetailerProduct(spot.OrRequirements));
            var priced = UnityEngine.Resources.LoadAll("ItemPool", typeof(Item)).Cast<Item>().Where(i => i.BuyPrice > 0);
            // The ids must match exactly: every item with a price is offered, and nothing priced
            // at 0 is.
            Assert.Equal(priced.Select(i => i.ItemID).OrderBy(i => i), offered.Select(i => i.ItemID).OrderBy(i => i));
            foreach (var item in offered)
            {
                // Each item is spawned alone to check that every kind can be shown on the stall.
                retailer.SpawnItemsInScene(new[] { item });
                Assert.Contains(retailer.GoodsAtSceneList, g => g.LinkedItem == item);
            }
        }

        [Fact]
        public void ClosingTheDetailsOrBuyingLeavesTheCameraWhereItWas()
        {
            using var server = new TestServer();
            var game = AtTheBeach(coins: 500);
            float x = UnityEngine.Camera.main.transform.position.x;
            game.Run("tap Goods(Clone)#3", "click BtnBackground", "wait 1");
            // Compared to two decimal places, since the camera may settle on a float.
            Assert.Equal(x, UnityEngine.Camera.main.transform.position.x, 2);
            game.Run("tap Goods(Clone)#1", "click BtnBuy", "wait 1");
            Assert.Equal(x, UnityEngine.Camera.main.transform.position.x, 2);
            // An empty reply means the tap was accepted, unlike the "does not respond" reply for a
            // refused button.
            Assert.Equal("", game.Run("tap Goods(Clone)#2"));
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
            // The refused purchase adds nothing: the bag stays empty.
            Assert.Empty(PlayerDataManager.Instance.MyInventory.MyItemElemList);
        }

        [Fact]
        public void GoodsComeBackFromTheirSavedStatesWhenNoRefreshIsDue()
        {
            using var server = new TestServer();
            var game = AtTheBeach(coins: 100, edit: d =>
            {
                // The -1 in the middle entry leaves the second spot sold out: only items 9 and 4
                // show, and SoldOut2 exists.
                d.eventStatusList[21] = 9; d.eventStatusList[22] = -1; d.eventStatusList[23] = 4;
                // Refreshed just now, so no refresh is due and the saved goods are used.
                d.lastActionTimes[TimeActionIdx.LastBeachRetailerRefreshTime] = System.DateTime.Now;
            });
            var shown = UnityEngine.Object.FindObjectOfType<RetailerCtrl>().GoodsAtSceneList.Select(g => g.LinkedItem.ItemID);
            Assert.Equal(new[] { 9, 4 }, shown);
            Assert.True(UnityEngine.GameObject.Find("SoldOut2") != null);
        }
    }
}
