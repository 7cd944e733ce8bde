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
            var game = TestGame.InMainGame(edit: d => d.ownedItemElemList = new[] { Owned(3, 2), Owned(4, 1) });
            game.Run("click BtnBag");
            string screen = game.Show();
            Assert.Contains("panels open: PanelInventory", screen);
            Assert.Contains("button BtnSlot#1 [item_desk_lamp]", screen);
            Assert.Contains("button BtnSlot#2 [item_bamboo_rice]", screen);
            Assert.DoesNotContain("BtnSlot#3", screen);
            Assert.Contains("text ItemCount: 2", screen);
            Assert.Equal(12, UnityEngine.Object.FindObjectsOfType<InventorySlot>().Length);

            game.Run("click BtnSlot#2");
            screen = game.Show();
            Assert.Contains("text ItemName: 竹筒饭", screen);
            Assert.Contains("text ItemPrice: 30", screen);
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
