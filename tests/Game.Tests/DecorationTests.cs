/*
 * Checks home decoration through the scripted game. A save edited to own given item ids is opened
 * at home in deco mode. Pieces are dragged from bag slots onto named floor tiles or a carrier's
 * top tiles, held and dropped elsewhere, rotated, tapped and retrieved. The screen's line for each
 * piece is matched for tile, carrier, facing and depth, and bag counts are read from
 * PlayerDataManager. Most tests then quit or pause and start a second game on the same data path
 * to see layout, lamp, TV, e-bike, paper and bedding come back. The last tests cover the wall
 * clock, the piano panel and where deco mode is offered.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using InventoryRelated;
using Xunit;

namespace Game.Tests
{
    /// <summary>Decoration at home: take pieces from the bag, place, carry, move, rotate, select, retrieve; kept in the save.</summary>
    public class DecorationTests
    {
        /// <summary>
        /// Item ids of the three pieces used most; each owned id becomes one bag slot in
        /// HomeInDecoMode.
        /// </summary>
        const int Chair = 1, Lamp = 3, Desk = 12;
        const string Empty = "tap 540 1700"; // a tap on nothing: ends a selection

        /// <summary>
        /// Opens a game owning the given ids, goes home and turns deco mode on, asserting that it
        /// took. As the tests below use them, slots follow the order of the ids passed. A slot
        /// whose item is all placed drops out, so the next item becomes BtnSlot#1.
        /// </summary>
        static TestGame HomeInDecoMode(params int[] owned)
        {
            // Each id is owned once, and the list replaces whatever items the save held.
            var game = TestGame.InMainGame(edit: d => d.ownedItemElemList = owned.Select(id => new SaveItemElement { itemId = id, itemCount = 1 }).ToArray());
            game.GoTo("Home");
            game.Run("click BtnDecoMode");
            Assert.Contains("deco mode: on", game.Show());
            return game;
        }

        /// <summary>
        /// Returns the rest of the screen line naming the piece, or an empty string if no line
        /// does. The name is escaped because clone names carry parentheses, and .* stops at the
        /// line's end.
        /// </summary>
        static string Piece(string screen, string name) => Regex.Match(screen, $"piece {Regex.Escape(name)} .*").Value;

        [Fact]
        public void PlaceADeskFromTheBagPutALampOnItMoveAndRotateItAndFindThemAfterARestart()
        {
            using var server = new TestServer();
            var game = HomeInDecoMode(Desk, Lamp);
            game.Run("click BtnBag", "drag BtnSlot#1 Tile_4_2", Empty);
            // A piece dropped from the bag lands facing (-1, 0), and its bag count falls from 1 to
            // 0.
            Assert.Contains("at tile (4, 2) of HomeFloor, facing (-1, 0)", Piece(game.Show(), "Mov_desk(Clone)"));
            Assert.Equal(0, PlayerDataManager.Instance.GetTheCountsOfCertainItem(Desk));

            // TopTile_0_0 is a tile on the desk's top, so the lamp is placed with the desk as its
            // carrier.
            game.Run("click BtnBag", "drag BtnSlot#1 TopTile_0_0", Empty);
            Assert.Contains("at tile (0, 0) of Mov_desk(Clone)", Piece(game.Show(), "Mov_desk_lamp(Clone)"));

            // A hold of 0.6 seconds on a piece picks it up and drops it on the named tile.
            game.Run("hold Mov_desk 0.6 Tile_5_0");
            string screen = game.Show();
            Assert.DoesNotContain("at tile (4, 2)", Piece(screen, "Mov_desk(Clone)"));
            Assert.Contains("of Mov_desk(Clone)", Piece(screen, "Mov_desk_lamp(Clone)"));
            var lamp = UnityEngine.GameObject.Find("Mov_desk_lamp(Clone)").transform;
            var deskTop = UnityEngine.GameObject.Find("Mov_desk(Clone)").transform.Find("Top");
            // The lamp counts as following if it sits under the desk's Top in the hierarchy or
            // lies within 0.6 units of it along x.
            Assert.True(lamp.IsChildOf(deskTop) || Math.Abs(lamp.position.x - deskTop.position.x) < 0.6f, "the lamp follows the desk");

            game.Run("click BtnRotate");
            screen = game.Show();
            // One rotation turns the desk from (-1, 0) to (0, 1), and the carried lamp turns with
            // it.
            Assert.Contains("facing (0, 1)", Piece(screen, "Mov_desk(Clone)"));
            Assert.Contains("of Mov_desk(Clone), facing (0, 1)", Piece(screen, "Mov_desk_lamp(Clone)"));
            // Keeps the desk's tile and facing text for the check after the restart, since the
            // test does not fix its new tile.
            string desk = Regex.Match(Piece(screen, "Mov_desk(Clone)"), @"at tile .*, facing \S+ \S+").Value;

            // Empty ends the selection before deco mode is closed and the game quits.
            game.Run(Empty, "click BtnDecoDone", "quit");
            var again = TestGame.InMainGame(dataPath: game.DataPath);
            again.GoTo("Home");
            screen = again.Show();
            Assert.Contains(desk, Piece(screen, "Mov_desk(Clone)"));
            Assert.Contains("of Mov_desk(Clone), facing (0, 1)", Piece(screen, "Mov_desk_lamp(Clone)"));
        }

        [Fact]
        public void ATappedPieceShowsItsButtonsAndGridItsDetailsAndRetrieveSendsItToTheBag()
        {
            using var server = new TestServer();
            var game = HomeInDecoMode(Chair);
            game.Run("click BtnBag", "drag BtnSlot#1 Tile_5_1", Empty);
            // Placing alone shows no deco grid; it appears once a tap selects a piece.
            Assert.DoesNotContain("deco grid", game.Show());

            game.Run("tap Mov_wooden_chair");
            string screen = game.Show();
            Assert.Contains("button BtnRotate", screen);
            Assert.Contains("button BtnRetrieve", screen);
            Assert.Contains("button BtnDetailInfo", screen);
            Assert.Contains("deco grid shown on", screen);

            game.Run("click BtnDetailInfo");
            Assert.Contains("text ItemName: 木椅", game.Show());

            // BtnBackground closes the detail panel, then the chair is tapped again and retrieved,
            // which brings its count back to 1.
            game.Run("click BtnBackground", "tap Mov_wooden_chair", "click BtnRetrieve");
            screen = game.Show();
            Assert.DoesNotContain("Mov_wooden_chair", screen);
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(Chair));

            // The laptop is tapped without having come from the bag: it offers rotation but no
            // retrieve button.
            game.Run("tap Mov_laptop");
            screen = game.Show();
            Assert.Contains("button BtnRotate", screen);
            Assert.DoesNotContain("BtnRetrieve", screen);
        }

        [Fact]
        public void APieceIsRefusedOnAnOccupiedTileOnATileItsTypeCannotStandOnAndWhereItsTurnDoesNotFit()
        {
            using var server = new TestServer();
            var game = HomeInDecoMode(Chair, Desk);
            // The desk, in slot #2, goes to (4, 2). The chair, then in slot #1, is dropped on (6,
            // 4), and its tile is captured only to check that it stands on the floor.
            game.Run("click BtnBag", "drag BtnSlot#2 Tile_4_2", Empty, "click BtnBag", "drag BtnSlot#1 Tile_6_4", Empty);
            string before = Regex.Match(Piece(game.Show(), "Mov_wooden_chair(Clone)"), @"at tile \S+ \S+ of HomeFloor").Value;
            Assert.NotEmpty(before);

            // The laptop stands at (1, 3), so the chair is refused there and the laptop keeps the
            // tile.
            game.Run("hold Mov_wooden_chair 0.6 Tile_1_3", Empty);
            string screen = game.Show();
            Assert.DoesNotContain("at tile (1, 3)", Piece(screen, "Mov_wooden_chair(Clone)"));
            Assert.Contains("at tile (1, 3) of HomeFloor", Piece(screen, "Laptop"));

            // A chair may not stand on the desk's top, so this move is refused as well. A free
            // floor tile then takes it.
            game.Run("hold Mov_wooden_chair 0.6 TopTile_0_0", Empty);
            Assert.DoesNotContain("of Mov_desk(Clone)", Piece(game.Show(), "Mov_wooden_chair(Clone)"));
            game.Run("hold Mov_wooden_chair 0.6 Tile_7_5", Empty);
            Assert.Contains("at tile (7, 5) of HomeFloor", Piece(game.Show(), "Mov_wooden_chair(Clone)"));

            // at the grid's far edge the desk's turned footprint would stand off the floor: it does not turn
            game.Run("hold Mov_desk 0.6 Tile_5_5", Empty, "tap Mov_desk", "click BtnRotate");
            Assert.Contains("at tile (5, 5) of HomeFloor, facing (-1, 0)", Piece(game.Show(), "Mov_desk(Clone)"));
        }

        [Fact]
        public void ACarriedPieceKeepsItsCarrierThroughARotationAndAReload()
        {
            using var server = new TestServer();
            var game = HomeInDecoMode(Lamp, Desk);
            // the lamp is placed before the desk, then moved on to it: it must be rebuilt after its carrier
            // a piece taken out but released over the bag stays in the bag
            game.Run("click BtnBag", "hold BtnSlot#1 1");
            Assert.DoesNotContain("Mov_desk_lamp", game.Show());
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(Lamp));
            game.Run("click BtnBackground");

            // The lamp goes down first at (6, 4), then the desk at (3, 1), and the lamp is held
            // over on to the desk's top.
            game.Run("click BtnBag", "drag BtnSlot#1 Tile_6_4", Empty, "click BtnBag", "drag BtnSlot#1 Tile_3_1", Empty);
            game.Run("hold Mov_desk_lamp 0.6 TopTile_0_0", Empty);
            Assert.Contains("at tile (0, 0) of Mov_desk(Clone)", Piece(game.Show(), "Mov_desk_lamp(Clone)"));

            // rotated, the lamp leaves the desk's tile (0, 0) free for another piece
            game.Run("tap Mov_desk", "click BtnRotate", Empty);
            Assert.Contains("at tile (0, 1) of Mov_desk(Clone)", Piece(game.Show(), "Mov_desk_lamp(Clone)"));
            // The laptop is then moved to the freed tile (0, 0) of the desk's top.
            game.Run("hold Mov_laptop 0.6 TopTile_0_0", Empty);
            Assert.Contains("at tile (0, 0) of Mov_desk(Clone)", Piece(game.Show(), "Laptop"));

            game.Run("click BtnDecoDone", "quit");
            var again = TestGame.InMainGame(dataPath: game.DataPath);
            again.GoTo("Home");
            string screen = again.Show();
            Assert.Contains("at tile (0, 1) of Mov_desk(Clone)", Piece(screen, "Mov_desk_lamp(Clone)"));
            Assert.Contains("at tile (0, 0) of Mov_desk(Clone)", Piece(screen, "Laptop"));
            // After the reload the lamp's bag count is still 0: the carried piece is rebuilt, not
            // returned to the bag.
            Assert.Equal(0, PlayerDataManager.Instance.GetTheCountsOfCertainItem(Lamp));
        }

        [Fact]
        public void RetrievingADeskSendsWhatItCarriesToTheBagButTheLaptopStaysOnTheFloor()
        {
            using var server = new TestServer();
            var game = HomeInDecoMode(Desk, Lamp);
            // The lamp goes on the desk's top tile (1, 0), which leaves (0, 0) free for the
            // laptop.
            game.Run("click BtnBag", "drag BtnSlot#1 Tile_3_1", Empty, "click BtnBag", "drag BtnSlot#1 TopTile_1_0", Empty);
            game.Run("hold Mov_laptop 0.6 TopTile_0_0", Empty);
            Assert.Contains("of Mov_desk(Clone)", Piece(game.Show(), "Laptop"));

            // Retrieving the desk removes it and sends the lamp it carries to the bag, while the
            // laptop is put back on the floor. Desk and lamp counts both return to 1.
            game.Run("tap Mov_desk", "click BtnRetrieve");
            string screen = game.Show();
            Assert.DoesNotContain("Mov_desk", screen);
            Assert.Contains("of HomeFloor", Piece(screen, "Laptop"));
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(Desk));
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(Lamp));
        }

        /// <summary>
        /// Reads the number after "depth" in a piece's line, with an optional minus sign. The
        /// invariant culture makes the dot the decimal separator on any machine locale.
        /// </summary>
        static float Depth(string piece) => float.Parse(Regex.Match(piece, @"depth (-?[\d.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

        [Fact]
        public void FloorFurnitureIsSortedBackToFront()
        {
            using var server = new TestServer();
            var game = HomeInDecoMode(Chair);
            // the laptop stands at (1, 3): a piece at (0, 2) is in front of it, one at (2, 4) behind it; the backmost gets depth 1
            game.Run("click BtnBag", "drag BtnSlot#1 Tile_6_4", Empty, "hold Mov_wooden_chair 0.6 Tile_0_2", Empty);
            string screen = game.Show();
            Assert.Contains("at tile (0, 2)", Piece(screen, "Mov_wooden_chair(Clone)"));
            // With the chair in front at (0, 2), the laptop is backmost and gets depth 1.
            Assert.Equal(1f, Depth(Piece(screen, "Laptop")));
            Assert.NotEqual(1f, Depth(Piece(screen, "Mov_wooden_chair(Clone)")));

            game.Run("hold Mov_wooden_chair 0.6 Tile_2_4", Empty);
            screen = game.Show();
            Assert.Contains("at tile (2, 4)", Piece(screen, "Mov_wooden_chair(Clone)"));
            // Moved behind the laptop to (2, 4), the chair becomes backmost and takes depth 1 from
            // it.
            Assert.Equal(1f, Depth(Piece(screen, "Mov_wooden_chair(Clone)")));
            Assert.NotEqual(1f, Depth(Piece(screen, "Laptop")));
        }

        [Fact]
        public void OutsideDecoModeATapTurnsAPlacedLampOnAndItStaysOnAfterARestart()
        {
            using var server = new TestServer();
            var game = HomeInDecoMode(Lamp);
            // Deco mode is closed before the switch is tapped, since the tap is checked outside
            // deco mode.
            game.Run("click BtnBag", "drag BtnSlot#1 Tile_5_1", Empty, "click BtnDecoDone");
            Assert.Contains("light off", game.Show());
            game.Run("tap LightSwitch");
            Assert.Contains("light on", game.Show());

            game.Run("pause");
            var again = TestGame.InMainGame(dataPath: game.DataPath);
            again.GoTo("Home");
            // After a pause and a restart on the same data path, the lamp's on state is read back
            // from the save.
            Assert.Contains("lamp Mov_desk_lamp(Clone): light on", again.Show());
        }

        [Fact]
        public void OutsideDecoModeTapsCycleTheTvsChannelsAndTurnTheEBikesLightAndBothStayAfterARestart()
        {
            using var server = new TestServer();
            // TV and e-bike ids come from GameAssets, and each is owned once; the first goes to
            // (5, 1) and the second to (2, 1).
            var game = HomeInDecoMode(Host.Scenes.GameAssets.TvItemId, Host.Scenes.GameAssets.EBikeItemId);
            game.Run("click BtnBag", "drag BtnSlot#1 Tile_5_1", Empty, "click BtnBag", "drag BtnSlot#1 Tile_2_1", Empty, "click BtnDecoDone");
            string screen = game.Show();
            Assert.Contains("tv Mov_tv(Clone): off", screen);
            Assert.Contains("e-bike Mov_ebike(Clone): light off", screen);
            // Two taps on the TV switch reach channel tv_cartoon. One tap on the bike light turns
            // it on with the front beam.
            game.Run("tap TvSwitch", "tap TvSwitch", "tap BikeLight");
            screen = game.Show();
            Assert.Contains("tv Mov_tv(Clone): channel tv_cartoon", screen);
            Assert.Contains("e-bike Mov_ebike(Clone): light on, beam front", screen);

            game.Run("pause");
            var again = TestGame.InMainGame(dataPath: game.DataPath);
            again.GoTo("Home");
            screen = again.Show();
            Assert.Contains("tv Mov_tv(Clone): channel tv_cartoon", screen);
            Assert.Contains("e-bike Mov_ebike(Clone): light on", screen);
            // after the last channel the TV goes off
            again.Run("tap TvSwitch", "tap TvSwitch");
            Assert.Contains("tv Mov_tv(Clone): off", again.Show());
        }

        /// <summary>The bag slot that shows the item's art, as `show` names it.</summary>
        static string SlotOf(TestGame game, string art) => Regex.Match(game.Show(), $@"button (BtnSlot(#\d+)?) \[{art}\]").Groups[1].Value;

        [Fact]
        public void APaperDraggedOnToAMatchingSurfaceReplacesItsPaperAndANonMatchingSurfaceRefusesIt()
        {
            using var server = new TestServer();
            var game = HomeInDecoMode(Host.Scenes.GameAssets.CheckedFloorItemId, Host.Scenes.GameAssets.FlowerWallItemId);
            // The floor starts with paper 21 showing the wood floor art.
            Assert.Contains("surface HomeFloorPaper: paper 21 [item_wood_floor]", game.Show());
            game.Run("click BtnBag");
            // Slots are found by the art they show, since the paper taken off joins the bag and
            // shifts slot numbers.
            game.Run($"drag {SlotOf(game, "item_checked_floor")} HomeFloorPaper");
            Assert.Contains("surface HomeFloorPaper: paper 22 [item_checked_floor]", game.Show());
            // The replaced wood floor paper comes back to the bag, and the checked paper leaves
            // it.
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(Host.Scenes.GameAssets.WoodFloorItemId));
            Assert.Equal(0, PlayerDataManager.Instance.GetTheCountsOfCertainItem(Host.Scenes.GameAssets.CheckedFloorItemId));

            // a wall paper does not go on a floor
            game.Run("click BtnBag");
            game.Run($"drag {SlotOf(game, "item_flower_wall")} HomeFloorPaper");
            Assert.Contains("surface HomeFloorPaper: paper 22 [item_checked_floor]", game.Show());
            // Refused by the floor, the wall paper stays in the bag with count 1.
            Assert.Equal(1, PlayerDataManager.Instance.GetTheCountsOfCertainItem(Host.Scenes.GameAssets.FlowerWallItemId));
            game.Run("click BtnBag");
            // On the wall surface the same paper goes on as paper 25.
            game.Run($"drag {SlotOf(game, "item_flower_wall")} HomeWallPaper", "click BtnDecoDone");
            Assert.Contains("surface HomeWallPaper: paper 25 [item_flower_wall]", game.Show());

            game.Run("pause");
            var again = TestGame.InMainGame(dataPath: game.DataPath);
            again.GoTo("Home");
            string screen = again.Show();
            Assert.Contains("surface HomeFloorPaper: paper 22 [item_checked_floor]", screen);
            Assert.Contains("surface HomeWallPaper: paper 25 [item_flower_wall]", screen);
        }

        [Fact]
        public void ABedsSetupOffersTheBeddingOfTheOwnedBedsDressesTheBedAndResetGivesTheDefaults()
        {
            using var server = new TestServer();
            var game = HomeInDecoMode(Host.Scenes.GameAssets.WoodenBedItemId);
            game.Run("click BtnBag", "drag BtnSlot#1 Tile_5_1", Empty, "click BtnDecoDone");
            // The bed starts with pillow 30 and quilt 31. The value -1 means no item, as the none
            // option shows below.
            Assert.Contains("bed Mov_wooden_bed(Clone): pillow 30, quilt 31, flag -1", game.Show());
            game.Run("tap BedSwitch", "click BtnBedSetup");
            string screen = game.Show();
            Assert.Contains("text TextBedName: 木床", screen);
            Assert.Contains("[item_white_pillow]", screen);
            Assert.Contains("[item_blue_quilt]", screen);
            Assert.DoesNotContain("item_bamboo", screen); // the bamboo bed is not owned
            Assert.Contains("(preview)", screen);
            // the pillows' "none" option takes the pillow off, in the preview too
            game.Run($"click {SlotOf(game, "item_none")}");
            screen = game.Show();
            // The needle ends with a newline, and one is appended to the screen, so the preview
            // line, which has more text after flag -1, cannot satisfy it. Carriage returns are
            // dropped so either line ending works.
            Assert.Contains("bed Mov_wooden_bed(Clone): pillow -1, quilt 31, flag -1\n", screen.Replace("\r", "") + "\n");
            Assert.Contains("pillow -1, quilt 31, flag -1 (preview)", screen);
            game.Run("click BtnBackground", "pause");

            var again = TestGame.InMainGame(dataPath: game.DataPath);
            again.GoTo("Home");
            Assert.Contains("bed Mov_wooden_bed(Clone): pillow -1, quilt 31, flag -1", again.Show());
            // Reset puts back the default pillow 30.
            again.Run("tap BedSwitch", "click BtnBedSetup", "click BtnResetBedding");
            Assert.Contains("bed Mov_wooden_bed(Clone): pillow 30, quilt 31, flag -1", again.Show());
        }

        [Fact]
        public void TheWallClocksMinuteHandStandsInTheQuarterOfTheHour()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame();
            game.GoTo("Home");
            // Reads both hand angles from the clock's screen line, failing if the line is missing.
            var hands = Regex.Match(game.Show(), @"wall clock: hour hand (\S+)°, minute hand (\S+)°");
            Assert.True(hands.Success);
            float minuteHand = float.Parse(hands.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture);
            // The minute comes from GameTimer rather than DateTime.Now.
            int minute = GameTimer.Instance.SystemTimeNow.Minute;
            // the hand turns clockwise (negative angles), drawn on the isometric wall: a quarter of the hour spans 60° or 120°
            (float from, float to) quarter = minute <= 15 ? (-60f, 0f) : minute <= 30 ? (-180f, -60f) : minute <= 45 ? (-240f, -180f) : (-360f, -240f);
            // For example, at minute 20 the second branch applies, and the angle must lie from
            // -180 to -60, both ends included.
            Assert.InRange(minuteHand, quarter.from, quarter.to);

            // half past three: the hour hand is in the second quarter of the dial, 105° round, drawn as 80° on the wall
            var clock = UnityEngine.Object.FindObjectOfType<CustomDecorationRelated.ClockTimeDisplayCtrl>();
            // DisplayHour is non-public, so reflection calls it with 3, 30 and true.
            typeof(CustomDecorationRelated.ClockTimeDisplayCtrl).GetMethod("DisplayHour", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(clock, new object[] { 3, 30, true });
            Assert.Contains("wall clock: hour hand -80.0°", game.Show());
        }

        [Fact]
        public void ATappedPianoOffersItsPanelWhoseKeysPlayTheirNotes()
        {
            using var server = new TestServer();
            var game = HomeInDecoMode(Host.Scenes.GameAssets.PianoItemId);
            game.Run("click BtnBag", "drag BtnSlot#1 Tile_5_1", Empty, "click BtnDecoDone");
            // The instrument button appears only once the piano's switch has been tapped.
            Assert.DoesNotContain("BtnMusicInstrument", game.Show());
            game.Run("tap InstrumentSwitch", "click BtnMusicInstrument");
            string screen = game.Show();
            Assert.Contains("panels open: PanelMusicInstrument", screen);
            Assert.Contains("text InstrumentTitle: 钢琴", screen);
            // The panel names only the piano, not any other instrument.
            Assert.DoesNotContain("马林巴", screen);
            // Holding KeyE for 0.2 seconds plays its note piano_e.
            game.Run("hold KeyE 0.2");
            Assert.Contains("key KeyE playing piano_e", game.Show());
        }

        [Fact]
        public void DecoModeIsOfferedOnlyWhereTheSubsceneAllowsIt()
        {
            using var server = new TestServer();
            var game = TestGame.InMainGame();
            game.GoTo("Shop");
            // The shop offers no deco mode button, while the yard does.
            Assert.DoesNotContain("BtnDecoMode", game.Show());
            game.GoTo("Yard");
            Assert.Contains("button BtnDecoMode", game.Show());
        }
    }
}
