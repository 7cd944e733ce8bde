/*
 * Follows a new game from the title through the Opening CG slides and the loading page into the
 * main game. It checks that the item the loading page previews matches exactly one entry in
 * ItemData_CN.xml, price included. A second test drives ItemXMLDataLoader directly. Loading
 * returns -1 for a missing file, -2 for malformed XML, and otherwise the number of items loaded; a
 * failed load leaves lookups returning null.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnityEngine.SceneManagement;
using XMLDataLoaderRelated;
using Xunit;

namespace Game.Tests
{
    /// <summary>A new game: the Opening CG slides, then the loading page's item preview, into the main game.</summary>
    public class OpeningTests
    {
        [Fact]
        public void SlidesThenLoadingPagePreviewsAnItemFromTheXmlThenMainGame()
        {
            using var server = new TestServer();
            var game = new TestGame();
            game.Run("click BtnTapLogin", "tap", "wait 1");
            Assert.Contains("button BtnNextSlide", game.Show());
            // Confirm appears only after the last slide, when the next-slide button is gone.
            Assert.DoesNotContain("BtnConfirm", game.Show());
            game.Run("click BtnNextSlide", "wait 1", "click BtnNextSlide", "wait 1");
            Assert.DoesNotContain("BtnNextSlide", game.Show());

            game.Run("click BtnConfirm");
            string screen = game.Show();
            // The loading page runs as build index 3.
            Assert.Contains("scene: LoadingPage (3)", screen);
            string name = Regex.Match(screen, "text ItemName: (.+)").Groups[1].Value.Trim();
            string price = Regex.Match(screen, "text ItemPrice: (.+)").Groups[1].Value.Trim();
            var xml = XDocument.Load(Path.Combine(System.AppContext.BaseDirectory, "Resources/XMLdata/ItemData_CN.xml"));
            // Assert.Single fails unless exactly one XML element carries that ItemName.
            var entry = Assert.Single(xml.Root.Elements(), e => (string)e.Attribute("ItemName") == name);
            Assert.Equal((string)entry.Attribute("ItemPrice"), price);
            // Progress is mid-way at this point, between 0.1 and just under 0.9.
            Assert.Matches("progress LoadingProgress: 0\\.[1-8]", screen);

            game.Run("wait 2");
            Assert.Equal((int)SceneLevel.MainGame, SceneManager.GetActiveScene().buildIndex);
            screen = game.Show();
            Assert.Contains("sub-scene: 1 (Yard)", screen);
            // A new game lands in the Yard, sub-scene 1, with the camera at x -5.
            Assert.Contains("camera x: -5.00", screen);
        }

        [Fact]
        public void MissingOrBrokenItemXmlIsReportedNotThrown()
        {
            var loader = new ItemXMLDataLoader();
            Assert.Equal(-1, loader.LoadItemXMLData("NoSuchFile"));
            Assert.Null(loader.GetItemXmlDataByID(1));

            string broken = Path.Combine(System.AppContext.BaseDirectory, "Resources/XMLdata/BrokenItems.xml");
            // A truncated XML file is written next to the real data and deleted in finally, so no
            // later run loads it.
            File.WriteAllText(broken, "<ItemList><Item ItemID=\"1\"");
            try { Assert.Equal(-2, loader.LoadItemXMLData("BrokenItems")); }
            finally { File.Delete(broken); }

            int inFile = XDocument.Load(Path.Combine(System.AppContext.BaseDirectory, "Resources/XMLdata/ItemData_CN.xml")).Root.Elements().Count();
            // On success, LoadItemXMLData returns the count of elements in the file.
            Assert.Equal(inFile, loader.LoadItemXMLData("ItemData_CN"));
            Assert.Equal("木椅", loader.GetItemXmlDataByID(1).ItemName);
        }
    }
}
