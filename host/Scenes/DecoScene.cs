using CustomDecorationRelated;
using InventoryRelated;
using SceneRelated;
using UIRelated;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host.Scenes
{
    /// <summary>
    /// The main game's decoration side (tile grids, the laptop, the object mover, draw order, HomeDecoManager).
    /// </summary>
    public static class DecoScene
    {
        public const int FloorTileLayer = 10, CarpetTileLayer = 11, WallTileLayer = 12, FloorPaperLayer = 13, WallPaperLayer = 14, StairsPaperLayer = 15;
        public const int LaptopItemId = 11, DeskItemId = 12;

        public static void Build(Transform[] subscenes, Transform screen, MainPanelCtrl_Inventory bag)
        {
            Add<ObjMovSortingManager>(Obj("ObjMovSortingManager"));

            var mover = Add<ObjectMoveManager>(Obj("ObjectMoveManager"));
            Set(mover, "tileLayerFloorFurniture", (LayerMask)(1 << FloorTileLayer));
            Set(mover, "tileLayerCarpet", (LayerMask)(1 << CarpetTileLayer));
            Set(mover, "tileLayerWallFurniture", (LayerMask)(1 << WallTileLayer));
            Set(mover, "inventoryPanelCtrl", bag);
            Set(mover, "sampleFogAnim", GameAssets.Fog);
            Set(mover, "totalCanCarryTable", GameAssets.CanCarryTable);
            Set(mover, "uiAtSceneCtrl", AtSceneButtons(screen));
            BuildInstrumentButtonAndPanel(screen);

            var surf = Add<ObjSurfMoveManager>(Obj("ObjSurfMoveManager"));
            Set(surf, "layerFloorPaper", (LayerMask)(1 << FloorPaperLayer));
            Set(surf, "layerWallPaper", (LayerMask)(1 << WallPaperLayer));
            Set(surf, "layerStairPaper", (LayerMask)(1 << StairsPaperLayer));
            Set(surf, "inventoryPanelCtrl", bag);
            Set(surf, "sampleFogAnim", GameAssets.Fog);
            Set(surf, "surfSampleAtScene", GameAssets.SurfSample);

            // the home's and the yard's floors: grids of tiles that carry furniture
            var homeFloor = FloorTiles("HomeFloor", subscenes[0], new Vector3(-2f, -2.5f, 0), 8, 6, TileFloorType.FirstFloor, CarryGridType.Up_Tile_Indoor);
            var yardFloor = FloorTiles("YardFloor", subscenes[1], new Vector3(-3f, -2.5f, 0), 10, 6, TileFloorType.OutDoor, CarryGridType.Up_Tile_Earth);

            // the home's carpet grid over its floor: carpets lie on it
            var homeCarpet = FloorTiles("HomeCarpet", subscenes[0], new Vector3(-2f, -2.5f, 0), 8, 6, TileFloorType.FirstFloor, CarryGridType.Up_Tile_Indoor, ItemTypeTag.Carpet, CarpetTileLayer, "CarpetTile");

            var deco = Add<HomeDecoManager>(Obj("HomeDecoManager"));
            Set(deco, "staticTileSets", new[] { homeFloor, yardFloor, homeCarpet });
            var stores = new Transform[subscenes.Length];
            for (int i = 0; i < subscenes.Length; i++) stores[i] = Obj("MovObjStore", subscenes[i]).transform;
            Set(deco, "transMovObjStorePlaces", stores);
            var laptop = Object.Instantiate(GameAssets.MovableOf(LaptopItemId), stores[0]);
            laptop.name = "Laptop";
            Set(deco, "tuanLaptop", laptop);
            Set(deco, "tuanLaptopDefaultTile", homeFloor.transform.GetChild(9).GetComponent<TileContainer>());
            // the home's floor and wall, each showing its paper
            Set(deco, "staticSurfPapers", new[]
            {
                Surface("HomeFloorPaper", subscenes[0], new Vector3(0f, -2f, 0), new Vector2(6f, 1.5f), FloorPaperLayer, ItemTypeTag.FloorPaper, GameAssets.FloorPaperElem, "item_wood_floor"),
                Surface("HomeWallPaper", subscenes[0], new Vector3(-1f, 2.5f, 0), new Vector2(4f, 2f), WallPaperLayer, ItemTypeTag.WallPaper, GameAssets.WallPaperElem, "item_white_wall"),
            });

            // the wall clock at home: its hands show the time
            var clock = Add<ClockTimeDisplayCtrl>(Obj("WallClock", subscenes[0]));
            clock.transform.position = new Vector3(2.5f, 2f, 0);
            Set(clock, "HourObj", Obj("HourHand", clock.transform));
            Set(clock, "MinuteObj", Obj("MinuteHand", clock.transform));
        }

        /// <summary>A floor's tile grid for a kind of furniture: tiles tagged "DecoTile" on that kind's tile layer, each with its grid sprite.</summary>
        static TileSetHolder FloorTiles(string name, Transform subscene, Vector3 origin, int width, int depth, TileFloorType floor, CarryGridType carry,
            ItemTypeTag kind = ItemTypeTag.FloorFurniture, int layer = FloorTileLayer, string tileName = "Tile")
        {
            var go = Obj(name, subscene);
            go.transform.position = origin;
            var holder = Add<TileSetHolder>(go);
            Set(holder, "mySetFloorType", floor);
            Set(holder, "myMatchedType", kind);
            Set(holder, "myCarryGridType", carry);
            Add<SortingGroup>(go);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < depth; y++)
                    Tile($"{tileName}_{x}_{y}", go.transform, x, y, layer);
            return holder;
        }

        /// <summary>A fade's curves: the group's alpha, and whether it takes touches.</summary>
        static void Fade(GameObject go, bool shown)
        {
            var group = go.GetComponent<CanvasGroup>() ?? go.AddComponent<CanvasGroup>();
            group.alpha = shown ? 1f : 0f;
            group.interactable = group.blocksRaycasts = shown;
        }

        /// <summary>One tile of a grid at tile (x, y): tagged "DecoTile" on its tile layer, with its grid sprite.</summary>
        public static void Tile(string name, Transform holder, int x, int y, int layer = FloorTileLayer)
        {
            var tile = Obj(name, holder);
            tile.tag = "DecoTile";
            tile.layer = layer;
            // the isometric grid: a step in x goes right and up, a step in y goes left and up (TileUtilities)
            tile.transform.localPosition = new Vector3((x - y) * 0.25f, (x + y) * 0.125f, 0);
            Add<BoxCollider2D>(tile).size = new Vector2(0.4f, 0.2f);
            var grid = Add<SpriteRenderer>(Obj("Grid", tile.transform, active: false));
            grid.sprite = Art("deco_grid");
            Set(Add<TileContainer>(tile), "myGridSprite", grid);
        }

        /// <summary>A surface a paper of its kind can be dragged on to: its collider on the paper's layer, its paper element and highlighter.</summary>
        static ObjSurfPaper Surface(string name, Transform subscene, Vector3 position, Vector2 size, int layer, ItemTypeTag kind, SurfPaperElem elem, string defaultPaper)
        {
            var go = Obj(name, subscene);
            go.layer = layer;
            go.transform.position = position;
            Add<BoxCollider2D>(go).size = size;
            var surface = Add<ObjSurfPaper>(go);
            var holder = Obj("Display", go.transform);
            Set(surface, "myDisplayHolder", holder.transform);
            Set(surface, "initSurfPaperElem", Object.Instantiate(elem, holder.transform));
            Set(surface, "initSurfItem", (Item)Resources.Load("ItemPool/" + defaultPaper, typeof(Item)));
            Set(surface, "myMatchedType", kind);
            var highlight = Obj("Highlight", go.transform, active: false);
            Add<Animator>(highlight).controller = new AnimatorController().On("FadeIn", 0.2f).On("FadeOut", 0.2f).On("InstantShow", 0f);
            Set(surface, "myHighlightCtrl", Add<ObjMovableHighlightCtrl>(highlight));
            return surface;
        }

        /// <summary>The bed setup panel: the bed's name, a row of options each for pillows, quilts and flags (those of the beds owned), reset, and where the preview stands.</summary>
        static void BuildBedSetupPanel(GameObject panel)
        {
            var setup = Add<PanelCtrl_BedSetup>(panel);
            Set(setup, "itemName", Label("TextBedName", panel.transform, ""));
            Set(setup, "scrBeddingTable", GameAssets.BeddingTable);
            var options = UI("Options", panel.transform);
            Set(setup, "rectOptionSection", options.GetComponent<RectTransform>());
            foreach (string row in new[] { "Pillow", "Quilt", "Flag" })
                Set(setup, $"rect{row}SlotParent", UI(row + "Options", options.transform).GetComponent<RectTransform>());
            Set(setup, "sampleSlot", GameAssets.InventorySlot);
            Set(setup, "itemNoneOption", GameAssets.ItemNone);
            var preview = UI("PreviewPos", panel.transform);
            preview.transform.position = new Vector3(0f, 2f, 0);
            Set(setup, "rectPreviewRefPos", preview.GetComponent<RectTransform>());
            Set(setup, "myPanelAnimCtrl", panel.GetComponent<MainPanelAnimCtrl>());
            Btn("BtnResetBedding", panel.transform, "恢复默认", setup.OnResetBtnClicked);
        }

        /// <summary>The notes of a music instrument's keys.</summary>
        public static readonly string[] Notes = { "c", "d", "e", "f", "g" };

        /// <summary>
        /// Outside deco mode, the button a tap on a music instrument shows over it, and the instrument panel it opens: one
        /// key board per instrument, each key playing its note when pressed.
        /// </summary>
        static void BuildInstrumentButtonAndPanel(Transform screen)
        {
            var manager = Add<MovObjBtnInNonDecoManager>(UI("NonDecoButtons", screen));
            var parent = UI("NonDecoBtnParent", manager.transform);
            Set(manager, "btnParent", parent);
            var bedBtn = MainGameScene.Panel<MainPanelCtrlBase>("BtnBedSetup", parent.transform, "床品", MainPanelType.BedSetupPanel, screen, "PanelBedSetup");
            Set(manager, "btnBedSetup", bedBtn.gameObject);
            Set(manager, "panelBedSetup", bedBtn);
            BuildBedSetupPanel(MainGameScene.GetPanel(bedBtn));
            MainGameScene.ExtraPanels.Add(bedBtn);
            Set(manager, "myBtnAnimCtrl", FadingButtons(parent));

            var musicBtn = MainGameScene.Panel<MainPanelCtrlBase>("BtnMusicInstrument", parent.transform, "演奏", MainPanelType.MusicInstrumentPanel, screen, "PanelMusicInstrument");
            Set(manager, "btnMusicIns", musicBtn.gameObject);
            var panel = MainGameScene.GetPanel(musicBtn);
            var boards = new System.Collections.Generic.List<UIRelated.PanelCtrl_MusicInstrment.MusicPanelNode>();
            foreach (var (id, instrument) in new[] { (GameAssets.PianoItemId, "piano"), (GameAssets.MarimbaItemId, "marimba") })
            {
                var board = UI("Keys_" + instrument, panel.transform);
                foreach (string note in Notes)
                {
                    var key = Btn("Key" + note.ToUpperInvariant(), board.transform, null, null);
                    Add<Listener_BtnOnPress>(key.gameObject);
                    Add<MusicInstrumentRelated.MIKeyCtrl>(key.gameObject).MyKeySoundClip = Clip(instrument + "_" + note, 1.5f);
                }
                boards.Add(new UIRelated.PanelCtrl_MusicInstrment.MusicPanelNode
                {
                    LinkedPanel = board.GetComponent<RectTransform>(),
                    LinkedItem = (Item)Resources.Load("ItemPool/item_" + instrument, typeof(Item)),
                    LinkedTitleText = Label("InstrumentTitle", board.transform, ""),
                });
            }
            Set(Add<UIRelated.PanelCtrl_MusicInstrment>(panel), "myPanelNodes", boards.ToArray());
            MainGameScene.ExtraPanels.Add(musicBtn);
        }

        /// <summary>The Rotate / Retrieve / Info buttons shown over a selected piece.</summary>
        static ObjMoveAtSceneUICtrl AtSceneButtons(Transform screen)
        {
            var ui = Add<ObjMoveAtSceneUICtrl>(UI("ObjMoveAtSceneUI", screen));
            var parent = UI("AtSceneButtons", ui.transform);
            Set(ui, "btnParent", parent);
            Set(ui, "btnRotate", Btn("BtnRotate", parent.transform, "旋转", ui.OnClickRotateButton).gameObject);
            Set(ui, "btnRetrieve", Btn("BtnRetrieve", parent.transform, "收起", ui.OnClickRetrieveButton).gameObject);
            Set(ui, "btnDetail", Btn("BtnDetailInfo", parent.transform, "详情", ui.OnClickDetailInfoButton).gameObject);
            Set(ui, "myBtnAnimCtrl", FadingButtons(parent));
            return ui;
        }

        /// <summary>At-scene buttons that fade in and out together, hidden at first.</summary>
        static BtnAtSceneAnimCtrl FadingButtons(GameObject parent)
        {
            var anim = Add<BtnAtSceneAnimCtrl>(parent);
            var animator = Add<Animator>(parent);
            animator.controller = new AnimatorController().On("FadeIn", 0.2f, g => Fade(g, true)).On("FadeOut", 0.2f, g => Fade(g, false));
            Fade(parent, false);
            Set(anim, "myAnimCtrl", animator);
            return anim;
        }
    }
}
