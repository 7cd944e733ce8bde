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

            // the home's and the yard's floors: grids of tiles that carry furniture
            var homeFloor = FloorTiles("HomeFloor", subscenes[0], new Vector3(-2f, -2.5f, 0), 8, 6, TileFloorType.FirstFloor, CarryGridType.Up_Tile_Indoor);
            var yardFloor = FloorTiles("YardFloor", subscenes[1], new Vector3(-3f, -2.5f, 0), 10, 6, TileFloorType.OutDoor, CarryGridType.Up_Tile_Earth);

            var deco = Add<HomeDecoManager>(Obj("HomeDecoManager"));
            Set(deco, "staticTileSets", new[] { homeFloor, yardFloor });
            var stores = new Transform[subscenes.Length];
            for (int i = 0; i < subscenes.Length; i++) stores[i] = Obj("MovObjStore", subscenes[i]).transform;
            Set(deco, "transMovObjStorePlaces", stores);
            var laptop = Object.Instantiate(GameAssets.MovableOf(LaptopItemId), stores[0]);
            laptop.name = "Laptop";
            Set(deco, "tuanLaptop", laptop);
            Set(deco, "tuanLaptopDefaultTile", homeFloor.transform.GetChild(9).GetComponent<TileContainer>());
            Set(deco, "staticSurfPapers", new ObjSurfPaper[0]);

            // the wall clock at home: its hands show the time
            var clock = Add<ClockTimeDisplayCtrl>(Obj("WallClock", subscenes[0]));
            clock.transform.position = new Vector3(2.5f, 2f, 0);
            Set(clock, "HourObj", Obj("HourHand", clock.transform));
            Set(clock, "MinuteObj", Obj("MinuteHand", clock.transform));
        }

        /// <summary>A floor's tile grid: tiles tagged "DecoTile" on the floor-tile layer, each with its grid sprite.</summary>
        static TileSetHolder FloorTiles(string name, Transform subscene, Vector3 origin, int width, int depth, TileFloorType floor, CarryGridType carry)
        {
            var go = Obj(name, subscene);
            go.transform.position = origin;
            var holder = Add<TileSetHolder>(go);
            Set(holder, "mySetFloorType", floor);
            Set(holder, "myMatchedType", ItemTypeTag.FloorFurniture);
            Set(holder, "myCarryGridType", carry);
            Add<SortingGroup>(go);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < depth; y++)
                    Tile($"Tile_{x}_{y}", go.transform, x, y);
            return holder;
        }

        /// <summary>A fade's curves: the group's alpha, and whether it takes touches.</summary>
        static void Fade(GameObject go, bool shown)
        {
            var group = go.GetComponent<CanvasGroup>() ?? go.AddComponent<CanvasGroup>();
            group.alpha = shown ? 1f : 0f;
            group.interactable = group.blocksRaycasts = shown;
        }

        /// <summary>One tile of a grid at tile (x, y): tagged "DecoTile" on the floor-tile layer, with its grid sprite.</summary>
        public static void Tile(string name, Transform holder, int x, int y)
        {
            var tile = Obj(name, holder);
            tile.tag = "DecoTile";
            tile.layer = FloorTileLayer;
            // the isometric grid: a step in x goes right and up, a step in y goes left and up (TileUtilities)
            tile.transform.localPosition = new Vector3((x - y) * 0.25f, (x + y) * 0.125f, 0);
            Add<BoxCollider2D>(tile).size = new Vector2(0.4f, 0.2f);
            var grid = Add<SpriteRenderer>(Obj("Grid", tile.transform, active: false));
            grid.sprite = Art("deco_grid");
            Set(Add<TileContainer>(tile), "myGridSprite", grid);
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
            Set(manager, "btnBedSetup", UI("BtnBedSetup", parent.transform, active: false));
            var anim = Add<BtnAtSceneAnimCtrl>(parent);
            var animator = Add<Animator>(parent);
            animator.controller = new AnimatorController().On("FadeIn", 0.2f, g => Fade(g, true)).On("FadeOut", 0.2f, g => Fade(g, false));
            Fade(parent, false);
            Set(anim, "myAnimCtrl", animator);
            Set(manager, "myBtnAnimCtrl", anim);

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
            var anim = Add<BtnAtSceneAnimCtrl>(parent);
            var animator = Add<Animator>(parent);
            animator.controller = new AnimatorController().On("FadeIn", 0.2f, g => Fade(g, true)).On("FadeOut", 0.2f, g => Fade(g, false));
            Fade(parent, false);
            Set(anim, "myAnimCtrl", animator);
            Set(ui, "myBtnAnimCtrl", anim);
            return ui;
        }
    }
}
