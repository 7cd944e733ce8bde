/*
 * Builds, once at start-up, every item, prefab and table the scenes use. Each is registered under
 * a Resources path (ItemPool, MovableObjPool, BeddingObjPool, SurfPaperPool, GoodsPool) so other
 * code can load it back by name, and the ones used directly are kept in static fields. Prefabs
 * hang under an inactive root that survives scene loads. Order inside Register matters: ItemOf and
 * Resources.Load only find items already made by NewItem, and BeddingTable must exist before the
 * bed switches point at it.
 */
using System.Linq;
using CoinRelated;
using CustomDecorationRelated;
using SpineAnimRelated;
using InventoryRelated;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host.Scenes
{
    /// <summary>
    /// The game's ScriptableObject assets and prefabs under their Resources paths, in the plainest form the jobs need;
    /// their names, descriptions and prices are in src/Assets/Resources/XMLdata/ItemData_CN.xml. Art is a blank placeholder.
    /// </summary>
    public static class GameAssets
    {
        /// <summary>Holds the prefabs: inactive, kept across scenes, as assets are outside every scene.</summary>
        public static Transform PrefabRoot { get; private set; }

        /// <summary>
        /// These statics stay null until Register has run.
        /// </summary>
        public static Item ItemNone;
        public static InventorySlot InventorySlot;
        public static CoinInScene CoinPack;
        public static CoinSceneAnimCtrl CoinAddAnim;
        public static GoodsForSaleAtScene Goods;
        public static ScrObjCanCarryTable CanCarryTable;
        public static SpineAnimCtrl_Fog Fog;
        public static DlgRelated.SingleBubbleBoxV3 Bubble;

        /// <summary>
        /// Must run before any scene's Build, which reads these fields and loads what is registered
        /// here.
        /// </summary>
        public static void Register()
        {
            // An inactive parent keeps every prefab under it inactive in the hierarchy, so their
            // components do not run while they are only templates.
            PrefabRoot = Obj("Prefabs", active: false).transform;
            Object.DontDestroyOnLoad(PrefabRoot.gameObject);

            // Id 0 stands for "no item"; the bed setup panel uses it as its none option.
            ItemNone = NewItem(0, "item_none", ItemTypeTag.NotForSale, ItemTypeTag.NotAssigned);
            NewItem(1, "item_wooden_chair", ItemTypeTag.Furniture, ItemTypeTag.FloorFurniture, ItemTypeTag.Chair);
            NewItem(2, "item_small_carpet", ItemTypeTag.Furniture, ItemTypeTag.Carpet);
            NewItem(3, "item_desk_lamp", ItemTypeTag.Furniture, ItemTypeTag.FloorFurniture);
            NewItem(4, "item_bamboo_rice", ItemTypeTag.Food);
            NewItem(5, "item_potted_plant", ItemTypeTag.Furniture, ItemTypeTag.FloorFurniture);
            NewItem(6, "item_wind_bell", ItemTypeTag.Others, ItemTypeTag.NotForSale);

            // Bamboo rice is loaded back by path rather than created again, so the goods data
            // refers to the same Item made with id 4 above.
            var goodsItems = new[]
            {
                NewItem(StoryScene.LaunchBoxItemId, "item_launch_box", ItemTypeTag.Others),
                NewItem(StoryScene.RedSauceItemId, "item_red_sauce", ItemTypeTag.Food),
                NewItem(StoryScene.YellowSauceItemId, "item_yellow_sauce", ItemTypeTag.Food),
                NewItem(StoryScene.YuanYangGuoItemId, "item_yuanyang_pot", ItemTypeTag.Others),
                NewItem(7, "item_rice_ball", ItemTypeTag.Food),
                NewItem(8, "item_shell", ItemTypeTag.Others),
                NewItem(9, "item_orange_soda", ItemTypeTag.Food),
                NewItem(10, "item_small_conch", ItemTypeTag.Others),
                (Item)Resources.Load("ItemPool/item_bamboo_rice", typeof(Item)),
                NewItem(StoryScene.GiftItemId, "item_seafood_noodles", ItemTypeTag.Food, ItemTypeTag.NotForSale),
            };
            BuildGoodsData("GoodsSmallThings", goodsItems);
            Goods = BuildGoods();
            Fog = BuildFog();

            // Indoor floor tiles take both ground-only and desk-capable pieces; a desk top
            // (Up_Desk_1) takes only desk-capable ones. For example, the lamp (CanBeOnDesk) fits
            // on either, while the chair (OnlyOnGround) fits only on the indoor floor.
            CanCarryTable = ScriptableObject.CreateInstance<ScrObjCanCarryTable>();
            Set(CanCarryTable, "totalCanCarryNodeList", new[]
            {
                new ScrObjCanCarryTable.CanCarryNode { myType = CarryGridType.Up_Tile_Indoor, canCarryTypeList = new[] { CarryGridType.Down_General_OnlyOnGround, CarryGridType.Down_General_CanBeOnDesk } },
                new ScrObjCanCarryTable.CanCarryNode { myType = CarryGridType.Up_Desk_1, canCarryTypeList = new[] { CarryGridType.Down_General_CanBeOnDesk } },
            });
            var laptop = NewItem(DecoScene.LaptopItemId, "item_laptop", ItemTypeTag.Furniture, ItemTypeTag.FloorFurniture, ItemTypeTag.Laptop, ItemTypeTag.NotForSale);
            // The laptop's single-tile footprint is desk-capable; DecoScene instantiates it
            // through MovableOf(LaptopItemId).
            BuildMovable(laptop, CarryGridType.Down_General_CanBeOnDesk, null, new Vector2Int(0, 0));
            var desk = NewItem(DecoScene.DeskItemId, "item_desk", ItemTypeTag.Furniture, ItemTypeTag.FloorFurniture);
            // The desk stands on two tiles, (0,0) and (1,0), and its top is a carrier of type
            // Up_Desk_1 over the same footprint.
            BuildMovable(desk, CarryGridType.Down_General_OnlyOnGround, CarryGridType.Up_Desk_1, new Vector2Int(0, 0), new Vector2Int(1, 0));
            // ItemOf finds these items only because NewItem registered them earlier in this
            // method.
            BuildMovable(ItemOf("item_wooden_chair"), CarryGridType.Down_General_OnlyOnGround, null, new Vector2Int(0, 0));
            AddSimpleLight(BuildMovable(ItemOf("item_desk_lamp"), CarryGridType.Down_General_CanBeOnDesk, null, new Vector2Int(0, 0)));
            AddTv(BuildMovable(NewItem(TvItemId, "item_tv", ItemTypeTag.Furniture, ItemTypeTag.FloorFurniture), CarryGridType.Down_General_CanBeOnDesk, null, new Vector2Int(0, 0)));
            // Piano and marimba each take two tiles and get the switch that shows the non-deco
            // instrument button.
            foreach (var (id, name, tag) in new[] { (PianoItemId, "item_piano", ItemTypeTag.Piano), (MarimbaItemId, "item_marimba", ItemTypeTag.Marimba) })
                AddSwitch<ObjMovInteract_NonDecoBtn>(BuildMovable(NewItem(id, name, ItemTypeTag.Furniture, ItemTypeTag.FloorFurniture, ItemTypeTag.MusicInstrument, tag),
                    CarryGridType.Down_General_OnlyOnGround, null, new Vector2Int(0, 0), new Vector2Int(1, 0)), "InstrumentSwitch");
            // beds and what goes with each: pillow, quilt (no flag here); each bedding shows on the bed's front and back
            BeddingTable = ScriptableObject.CreateInstance<ScrObjBeddingTable>();
            // Each tuple links a bed to its own pillow and quilt, and their ids and asset names.
            var beds = new[]
            {
                (bed: WoodenBedItemId, name: "item_wooden_bed", pillow: WhitePillowItemId, pillowName: "item_white_pillow", quilt: BlueQuiltItemId, quiltName: "item_blue_quilt"),
                (bed: BambooBedItemId, name: "item_bamboo_bed", pillow: BambooPillowItemId, pillowName: "item_bamboo_pillow", quilt: BambooMatItemId, quiltName: "item_bamboo_mat"),
            };
            var tableNodes = new ScrObjBeddingTable.BeddingTableNode[beds.Length];
            for (int i = 0; i < beds.Length; i++)
            {
                var bed = NewItem(beds[i].bed, beds[i].name, ItemTypeTag.Furniture, ItemTypeTag.FloorFurniture, ItemTypeTag.Bed);
                var pillow = NewItem(beds[i].pillow, beds[i].pillowName, ItemTypeTag.Bedding, ItemTypeTag.NotForSale);
                var quilt = NewItem(beds[i].quilt, beds[i].quiltName, ItemTypeTag.Bedding, ItemTypeTag.NotForSale);
                // Two beddings times two sides gives four prefabs per bed, such as
                // item_white_pillow_front and item_white_pillow_back.
                foreach (var bedding in new[] { pillow, quilt })
                    foreach (bool front in new[] { true, false })
                    {
                        var go = Obj(bedding.name + (front ? "_front" : "_back"), PrefabRoot);
                        // The sprite is looked up by the prefab's own name, so art names must
                        // follow the _front/_back pattern.
                        Add<SpriteRenderer>(go).sprite = Art(go.name);
                        Set(Set(Add<BeddingObj>(go), "linkedItem", bedding), "isForFrontside", front);
                        Resources.Register("BeddingObjPool/" + go.name, go);
                    }
                tableNodes[i] = new ScrObjBeddingTable.BeddingTableNode { Bed = bed, Pillow = pillow, Quilt = quilt };
                // Every bed uses a two-tile footprint and gets its bedding switch with front and
                // back centre points.
                var bedSwitch = AddSwitch<ObjMovInteract_Bed>(BuildMovable(bed, CarryGridType.Down_General_OnlyOnGround, null, new Vector2Int(0, 0), new Vector2Int(1, 0)), "BedSwitch");
                Set(bedSwitch, "transCenterFront", Obj("CenterFront", bedSwitch.transform).transform);
                Set(bedSwitch, "transCenterBack", Obj("CenterBack", bedSwitch.transform).transform);
                Set(bedSwitch, "scrBeddingTable", BeddingTable);
            }
            // Set only after the loop has filled every node.
            Set(BeddingTable, "myTableNodes", tableNodes);
            AddBikeLight(BuildMovable(NewItem(EBikeItemId, "item_ebike", ItemTypeTag.Furniture, ItemTypeTag.FloorFurniture), CarryGridType.Down_General_OnlyOnGround, null, new Vector2Int(0, 0), new Vector2Int(1, 0)));
            BuildMovable(ItemOf("item_potted_plant"), CarryGridType.Down_General_OnlyOnGround, null, new Vector2Int(0, 0));
            BuildMovable(ItemOf("item_small_carpet"), CarryGridType.Down_General_OnlyOnGround, null, new Vector2Int(0, 0), new Vector2Int(1, 0));

            // papers: floors and walls, one paper element per kind that shows any paper of it
            var floors = new[] { NewItem(WoodFloorItemId, "item_wood_floor", ItemTypeTag.Furniture, ItemTypeTag.FloorPaper, ItemTypeTag.NotForSale), NewItem(CheckedFloorItemId, "item_checked_floor", ItemTypeTag.Furniture, ItemTypeTag.FloorPaper) };
            var walls = new[] { NewItem(WhiteWallItemId, "item_white_wall", ItemTypeTag.Furniture, ItemTypeTag.WallPaper, ItemTypeTag.NotForSale), NewItem(FlowerWallItemId, "item_flower_wall", ItemTypeTag.Furniture, ItemTypeTag.WallPaper) };
            // Only the purchasable papers (the checked floor and the flower wall) go into the
            // shop's goods data.
            BuildGoodsData("GoodsPapers", new[] { floors[1], walls[1] });
            // The floor element shows a full image; the wall element uses short and long strips.
            FloorPaperElem = BuildPaperElem("FloorPaperElem", floors, stripped: false);
            WallPaperElem = BuildPaperElem("WallPaperElem", walls, stripped: true);
            SurfSample = BuildSurfSample();

            InventorySlot = BuildInventorySlot();
            CoinPack = BuildCoinPack();
            CoinAddAnim = BuildCoinAddAnim();
            Bubble = BuildBubble();
            // Runs last, after every shared asset above is available.
            BlogScene.Register();
        }

        /// <summary>A speech bubble (world space): its box with the typed text over a hidden full copy, and the speaker's name tag.</summary>
        static DlgRelated.SingleBubbleBoxV3 BuildBubble()
        {
            var go = UI("SpeechBubble", PrefabRoot);
            // Scaled to 0.01 because the bubble is a UI object placed in world space.
            go.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
            var bubble = Add<DlgRelated.SingleBubbleBoxV3>(go);
            var box = UI("BubbleBox", go.transform);
            Set(bubble, "bubbleBox", box);
            Set(bubble, "bubbleBoxRect", box.GetComponent<RectTransform>());
            Set(bubble, "bubbleBoxImage", Add<Image>(box));
            Set(bubble, "bubbleLayoutGroup", Add<HorizontalLayoutGroup>(box));
            Set(bubble, "bubbleTextHidden", Label("BubbleTextHidden", box.transform, ""));
            Set(bubble, "bubbleTextForDisplay", Label("BubbleText", box.transform, ""));
            var name = UI("NameBox", go.transform);
            Set(bubble, "nameBox", name);
            Set(bubble, "nameBoxRect", name.GetComponent<RectTransform>());
            Set(bubble, "nameBoxImage", Add<Image>(name));
            Set(bubble, "nameLayoutGroup", Add<HorizontalLayoutGroup>(name));
            Set(bubble, "nameText", Label("NameText", name.transform, ""));
            return bubble;
        }

        /// <summary>
        /// Loads every registered movable and scans for the first whose linked item has the id.
        /// First throws InvalidOperationException when none matches.
        /// </summary>
        public static ObjectMovable MovableOf(int itemId) => (ObjectMovable)Resources.LoadAll("MovableObjPool", typeof(ObjectMovable))
            .First(o => ((ObjectMovable)o).LinkedItem.ItemID == itemId);

        /// <summary>
        /// A piece of furniture: its footprint (logic tiles), the display with one end per facing (each a collider tagged
        /// "Movable" on the movable layer, with its sprite), the two highlighters and where its buttons show.
        /// </summary>
        static Item ItemOf(string name) => (Item)Resources.Load("ItemPool/" + name, typeof(Item));

        /// <param name="carries">what its top carries (a tile set over its footprint), or null</param>
        static ObjectMovable BuildMovable(Item item, CarryGridType standsAs, CarryGridType? carries, params Vector2Int[] footprint)
        {
            // The prefab name swaps the item prefix, e.g. item_desk becomes Mov_desk; each
            // facing's end reuses that name.
            var go = Obj(item.name.Replace("item_", "Mov_"), PrefabRoot);
            var movable = Add<ObjectMovable>(go);
            Set(movable, "linkedItem", item);
            Set(movable, "transUiRefPos", Obj("UiRefPos", go.transform).transform);
            var logic = new LogicTileSetCtrl();
            // Every footprint tile gets the piece's own standing type; the coordinates are those
            // at the default facing.
            Set(logic, "myLogicTiles", System.Array.ConvertAll(footprint, c => new LogicTile { defaultLocalTileCoord = c, carryGridType = standsAs }));
            Set(movable, "myLogicTileSetCtrl", logic);

            var display = Add<ObjMovableDisplayCtrl>(Obj("Display", go.transform));
            Set(display, "mySortingGroup", Add<UnityEngine.Rendering.SortingGroup>(display.gameObject));
            // Four facings, in the order left, up, right, down; index i picks the end sprite
            // item.name_i.
            Vector2Int[] facings = { Vector2Int.left, Vector2Int.up, Vector2Int.right, Vector2Int.down };
            var ends = new EndCtrlNode[facings.Length];
            for (int i = 0; i < facings.Length; i++)
            {
                var end = Obj(go.name, display.transform);
                end.tag = "Movable";
                end.layer = MainGameScene.MovableLayer;
                var endCtrl = Add<ObjMovableEndCtrl>(end);
                Add<Animator>(end).controller = new AnimatorController().On("Duang", 0.3f);
                // A 0.6 by 0.6 square with its bottom edge on the pivot, used for picking the
                // piece up.
                Add<PolygonCollider2D>(end).points = new[] { new Vector2(-0.3f, 0f), new Vector2(0.3f, 0f), new Vector2(0.3f, 0.6f), new Vector2(-0.3f, 0.6f) };
                Add<SpriteRenderer>(Obj("Pure", end.transform)).sprite = Art(item.name + "_" + i);
                // The right and down ends (i of 2 or more) set isNegativeSign.
                ends[i] = new EndCtrlNode { myEndCtrl = endCtrl, myDirec = facings[i], isNegativeSign = i >= 2 };
            }
            Set(display, "myEndCtrls", ends);
            Set(movable, "myDisplayCtrl", display);
            foreach (string h in new[] { "highlightTopCtrl", "highlightBottomCtrl" })
            {
                var hl = Obj(h, go.transform);
                Add<Animator>(hl).controller = new AnimatorController().On("FadeIn", 0.2f).On("FadeOut", 0.2f);
                Set(movable, h, Add<ObjMovableHighlightCtrl>(hl));
            }
            if (carries != null)
            {
                // the carrier's top: tiles over its footprint, half a unit up
                var top = Obj("Top", go.transform);
                // Raised half a unit so the top's tiles sit above the piece's own tiles.
                top.transform.localPosition = new Vector3(0, 0.5f, 0);
                var holder = Add<TileSetHolder>(top);
                Set(holder, "myMatchedType", ItemTypeTag.FloorFurniture);
                Add<UnityEngine.Rendering.SortingGroup>(top);
                var carrier = Add<CarrierTileSetCtrl>(top);
                var carrierLogic = new LogicTileSetCtrl();
                Set(carrierLogic, "myLogicTiles", System.Array.ConvertAll(footprint, c => new LogicTile { defaultLocalTileCoord = c, carryGridType = carries.Value }));
                Set(carrier, "myCarrierTileSetCtrl", carrierLogic);
                // tiles for every place its footprint takes in any facing; the carrier enables those of the current one
                int size = System.Math.Max(footprint.Max(c => c.x), footprint.Max(c => c.y));
                for (int x = 0; x <= size; x++)
                for (int y = 0; y <= size; y++)
                    DecoScene.Tile($"TopTile_{x}_{y}", top.transform, x, y);
                Set(movable, "myCarryingTileSet", holder);
            }
            // Registered by its Mov_ name, which is how MovableOf and the pool loaders find it.
            Resources.Register("MovableObjPool/" + go.name, go);
            return movable;
        }

        /// <summary>
        /// Filled by Register; each bed switch holds this same table.
        /// </summary>
        public static ScrObjBeddingTable BeddingTable;
        /// <summary>Beds 26 and 27; the wooden bed's white pillow 30 and blue quilt 31, the bamboo bed's bamboo pillow 32 and mat 33.</summary>
        public const int WoodenBedItemId = 26, BambooBedItemId = 27, WhitePillowItemId = 30, BlueQuiltItemId = 31, BambooPillowItemId = 32, BambooMatItemId = 33;
        /// <summary>
        /// Item ids for pieces and papers built in Register; DecoScene and other scenes read the
        /// piano and marimba ids from here.
        /// </summary>
        public const int TvItemId = 14, EBikeItemId = 15, PianoItemId = 19, MarimbaItemId = 20, WoodFloorItemId = 21, CheckedFloorItemId = 22, WhiteWallItemId = 24, FlowerWallItemId = 25;
        /// <summary>
        /// Paper elements, one per surface kind; DecoScene instantiates them under each surface.
        /// </summary>
        public static SurfPaperElem FloorPaperElem, WallPaperElem;
        /// <summary>
        /// Template for the paper a finger drags onto a surface.
        /// </summary>
        public static SurfSampleAtScene SurfSample;

        /// <summary>A paper element: the sprite it shows for each paper it takes (a wall's has a short and a long strip).</summary>
        static SurfPaperElem BuildPaperElem(string name, Item[] papers, bool stripped)
        {
            // Each supported paper maps to two sprites, one named like the item and one with the
            // _long suffix.
            var go = Obj(name, PrefabRoot);
            var elem = Add<SurfPaperElem>(go);
            Set(elem, "supportedItems", System.Array.ConvertAll(papers, p => new SurfPaperElem.ElemPair { linkedItem = p, linkedSprite = Art(p.name), linkedSpriteLong = Art(p.name + "_long") }));
            // ElemType is a non-public nested enum, so it is reached by reflection and its value
            // is parsed from its member name.
            var elemType = typeof(SurfPaperElem).GetNestedType("ElemType", System.Reflection.BindingFlags.NonPublic);
            Set(elem, "myElemType", System.Enum.Parse(elemType, stripped ? "Stripped" : "FullImage"));
            var shortStrip = Obj("Short", go.transform);
            Add<SpriteRenderer>(shortStrip);
            Set(elem, "myDisplayShort", shortStrip);
            // The long strip starts inactive; only the short one shows at first.
            var longStrip = Obj("Long", go.transform, active: false);
            Add<SpriteRenderer>(longStrip);
            Set(elem, "myDisplayLong", longStrip);
            Resources.Register("SurfPaperPool/" + name, go);
            return elem;
        }

        /// <summary>The paper a finger carries from the bag to a surface: its sprite, and its "Duang" animation.</summary>
        static SurfSampleAtScene BuildSurfSample()
        {
            // The "Duang" state lasts 0.3, as on a movable's ends.
            var go = Obj("SurfSample", PrefabRoot);
            Add<Animator>(go).controller = new AnimatorController().On("Duang", 0.3f);
            var sample = Add<SurfSampleAtScene>(go);
            Set(sample, "myRenderer", Add<SpriteRenderer>(go));
            return sample;
        }
        /// <summary>
        /// Channel animation names in the order the TV cycles through them.
        /// </summary>
        public static readonly string[] TvChannels = { "tv_news", "tv_cartoon", "tv_weather" };

        /// <summary>A piece's switch: outside deco mode a tap (tag "Clickable") works it; its state is kept in the save.</summary>
        static T AddSwitch<T>(ObjectMovable piece, string name) where T : ObjMovInteract_Base
        {
            // Expects the Display child that BuildMovable creates. The switch becomes the
            // display's single interact control, so a second call on the same piece would replace
            // the first.
            var display = piece.transform.Find("Display");
            var go = Obj(name, display);
            go.tag = "Clickable";
            go.layer = MainGameScene.InteractableLayer;
            var ctrl = Add<T>(go);
            Set(display.GetComponent<ObjMovableDisplayCtrl>(), "myInteractCtrl", ctrl);
            return ctrl;
        }

        /// <summary>A lamp: a tap turns its light on or off.</summary>
        static void AddSimpleLight(ObjectMovable lamp)
        {
            var light = AddSwitch<ObjMovInteract_SimpleLight>(lamp, "LightSwitch");
            // The light object starts inactive, so the lamp begins switched off.
            Set(light, "lightAssem", Obj("LampLight", light.transform, active: false));
        }

        /// <summary>A TV: each tap goes to the next channel (a Spine animation each), after the last it is off.</summary>
        static void AddTv(ObjectMovable tv)
        {
            var power = AddSwitch<ObjMovInteract_TV>(tv, "TvSwitch");
            Set(power, "lightAssem", Obj("ScreenLight", power.transform, active: false));
            // The screen starts inactive, and its list holds one node per entry of TvChannels.
            var screen = Obj("TvScreen", power.transform, active: false);
            var skeleton = Add<Spine.Unity.SkeletonAnimation>(screen);
            var channels = Add<SpineAnimCtrl_List>(screen);
            Set(channels, "localAnimNodes", System.Array.ConvertAll(TvChannels, c => new SpineAnimCtrl_List.LocalSpineAnimNode { animName = c, skinName = "default" }));
            Set(power, "tvAnimCtrl", channels);
        }

        /// <summary>An e-bike: a tap turns its light on or off; the beam points the way it faces.</summary>
        static void AddBikeLight(ObjectMovable bike)
        {
            var light = AddSwitch<ObjMovInteract_eBycicleLight>(bike, "BikeLight");
            // The beam and its front and back shapes start inactive, under the switch.
            var beam = Obj("BikeBeam", light.transform, active: false);
            Set(light, "lightAssem", beam);
            Set(light, "shapeLightFront", Obj("BeamFront", beam.transform));
            Set(light, "shapeLightBack", Obj("BeamBack", beam.transform));
        }

        /// <summary>How food, small things and papers look on a retailer's spot: a collider shape and a sprite per item.</summary>
        static void BuildGoodsData(string name, Item[] items)
        {
            var go = Obj(name, PrefabRoot);
            var data = Add<GoodsForSaleData>(go);
            var col = Add<PolygonCollider2D>(go);
            // A 1 by 1 box with its bottom edge on the pivot, shared by every item in this goods
            // data.
            col.points = new[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(0.5f, 1f), new Vector2(-0.5f, 1f) };
            var sprite = Add<SpriteRenderer>(Obj("Sprite", go.transform));
            Set(data, "myCollider", col);
            Set(data, "myRenderer", sprite);
            // Each item shows its own ItemSprite on the shelf, so NewItem must already have set
            // it.
            Set(data, "supportedItems", System.Array.ConvertAll(items, i => new GoodsForSaleData.ItemNode { linkedItem = i, linkedSprite = i.ItemSprite }));
            Resources.Register("GoodsPool/" + name, go);
        }

        /// <summary>Goods on a retailer's spot: a world object a tap reaches; its shape and sprite come from the goods data.</summary>
        static GoodsForSaleAtScene BuildGoods()
        {
            var go = Obj("Goods", PrefabRoot);
            go.tag = "Clickable";
            go.layer = MainGameScene.InteractableLayer;
            var goods = Add<GoodsForSaleAtScene>(go);
            // The goods get a sorting group and an empty polygon collider; the goods data supplies
            // the shape.
            Set(goods, "mySortingGroup", Add<UnityEngine.Rendering.SortingGroup>(go));
            Set(goods, "myCollider", Add<PolygonCollider2D>(go));
            return goods;
        }

        /// <summary>The puff of fog where goods were sold: it plays once and goes.</summary>
        static SpineAnimCtrl_Fog BuildFog()
        {
            var go = Obj("Fog", PrefabRoot);
            var skeleton = Add<Spine.Unity.SkeletonAnimation>(go);
            // The skeleton records a 0.8-second length for fog_poof, the animation the fog plays.
            skeleton.animationLengths["fog_poof"] = 0.8f;
            var fog = Add<SpineAnimCtrl_Fog>(go);
            fog.animName = "fog_poof";
            return fog;
        }

        /// <summary>A bag slot: the item image, its count, the button (tap: details; press in deco mode: take out) and its animations.</summary>
        static InventorySlot BuildInventorySlot()
        {
            var go = UI("InventorySlot", PrefabRoot);
            var slot = Add<InventorySlot>(go);
            var btn = Btn("BtnSlot", go.transform, null, null);
            // A tap calls the slot's click handler. Listener_BtnOnPress on the same button handles
            // presses.
            btn.onClick.AddListener(slot.OnItemImageClicked);
            Add<Listener_BtnOnPress>(btn.gameObject);
            var btnAnimator = Add<Animator>(btn.gameObject);
            // Zero-length states switch at once; the selection fades take 0.2.
            btnAnimator.controller = new AnimatorController().On("InstantIdle", 0f).On("Disabled", 0f).On("SelectFadingIn", 0.2f).On("DeselectFadingOut", 0.2f);
            Set(slot, "myBtn", btn);
            Set(slot, "myBtnAC", btnAnimator);
            Set(slot, "itemImage", Add<Image>(UI("ItemImage", btn.transform)));
            var counter = UI("ItemCounter", go.transform);
            Set(slot, "itemCounter", counter);
            Set(slot, "itemCountTxt", Label("ItemCount", counter.transform, ""));
            var deco = Add<SlotDecoAnimCtrl>(UI("SlotDecoAnim", go.transform));
            var decoAnimator = Add<Animator>(deco.gameObject);
            // The FadeIn state carries the OnConfirmingAnimDone_UsedByAnimEvent event; FadeOut
            // carries none.
            decoAnimator.controller = new AnimatorController().On("FadeIn", 0.5f, ("OnConfirmingAnimDone_UsedByAnimEvent", null)).On("FadeOut", 0.2f);
            Set(deco, "myAnimCtrl", decoAnimator);
            Set(slot, "mySlotDecoAnimCtrl", deco);
            return slot;
        }

        /// <summary>The coin pack that appears at the coin spot: a world object a tap reaches.</summary>
        static CoinInScene BuildCoinPack()
        {
            // Built as a clickable world object with a 1 by 1 box at the origin of the prefab
            // root.
            var go = MainGameScene.Clickable("CoinPack", PrefabRoot, Vector3.zero, new Vector2(1f, 1f));
            return Add<CoinInScene>(go);
        }

        /// <summary>The "+N" coin animation: shown when it starts, gone when it ends.</summary>
        static CoinSceneAnimCtrl BuildCoinAddAnim()
        {
            var go = UI("CoinAddAnim", PrefabRoot);
            // Two labels, the number and its shadow, both start empty.
            var anim = Add<CoinSceneAnimCtrl>(go);
            Set(anim, "myCanvasGroup", Add<CanvasGroup>(go));
            Set(anim, "coinNum1", Label("CoinNum", go.transform, ""));
            Set(anim, "coinNum2", Label("CoinNumShadow", go.transform, ""));
            // The entry state lasts 1.5. On starting, it sets the canvas group's alpha to 1, and
            // it also carries the OnAnimDone event.
            Add<Animator>(go).controller = new AnimatorController()
                .On(AnimatorController.Entry, 1.5f, g => g.GetComponent<CanvasGroup>().alpha = 1f, ("OnAnimDone", null));
            return anim;
        }

        /// <summary>
        /// Every item is registered under ItemPool/ plus its name, and its sprite is looked up by
        /// the same name, so the name is the key that ItemOf, Resources.Load calls and art lookups
        /// all depend on.
        /// </summary>
        public static Item NewItem(int id, string name, params ItemTypeTag[] tags)
        {
            var item = ScriptableObject.CreateInstance<Item>();
            item.name = name;
            item.ItemID = id;
            item.MyItemTypeTags = tags;
            item.ItemSprite = Art(name);
            Resources.Register("ItemPool/" + name, item);
            return item;
        }
    }
}
