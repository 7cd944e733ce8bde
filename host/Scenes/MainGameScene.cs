/*
 * Builds the main game scene in code, in an order that the components' Awake and Start methods
 * depend on. Core managers, clock, light and music come first, then the camera, touch, the two
 * canvases, the four sub-scenes with their gates, world objects, the retailer, the scene
 * initializer and, last, the main UI. BuildMainUI sets the static fields mainUI, adPage and
 * welcomePage and reads coinsForMap, which Build sets earlier. DecoScene, DialogueScene and
 * StoryScene then build on the sub-scene transforms, and whatever ExtraPanels holds after
 * DecoScene.Build is appended to the main UI's panel list before the story is built.
 */
using System.Linq;
using BlogRelated;
using CameraRelated;
using CoinRelated;
using GameEventRelated;
using InventoryRelated;
using LightRelated;
using MiniGameRelated;
using SoundRelated;
using UnityEngine.Audio;
using UnityEngine.Experimental.Rendering.Universal;
using SceneRelated;
using TitleRelated;
using TouchRelated;
using UIRelated;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host.Scenes
{
    /// <summary>Build index 1: the main game, with its four sub-scenes, camera, touch, main UI and panels.</summary>
    public static class MainGameScene
    {
        /// <summary>
        /// These are layer numbers, which TouchManager receives as one-bit masks: 1 &lt;&lt; 8 =
        /// 256 and 1 &lt;&lt; 9 = 512.
        /// </summary>
        public const int InteractableLayer = 8;
        public const int MovableLayer = 9;
        /// <summary>
        /// The index is the sub-scene id used by MySubsceneID, the gates and the map nodes. The
        /// names also form object names such as SubSceneYard, which BuildMainUI looks up by name.
        /// </summary>
        public static readonly string[] SubsceneNames = { "Home", "Yard", "Shop", "Beach" };
        /// <summary>Each sub-scene's camera bounds (x) and its gates to the neighbouring sub-scenes.</summary>
        static readonly (float left, float right, int[] gates)[] Subscenes =
        {
            (-4f, 4f, new[] { 1 }),
            (-8f, 8f, new[] { 0, 2 }),
            (-3f, 3f, new[] { 1, 3 }),
            (-10f, 10f, new[] { 2 }),
        };

        /// <summary>Ids of the story events the scene's objects carry (the save keeps them in its event list).</summary>
        public const int EventTimeSection = 11, EventHandbookReminder = 13, EventMiniGameLastPlayedDay = 14, EventFirstRetailerSpot = 21;
        /// <summary>The music schedule: name, start hour and minute, end hour and minute (inclusive); the last is the opening piece.</summary>
        public static readonly (string clip, int h0, int m0, int h1, int m1)[] Music =
        {
            ("bgm_night", 0, 0, 5, 59), ("bgm_morning", 6, 0, 11, 59), ("bgm_afternoon", 12, 0, 17, 59), ("bgm_evening", 18, 0, 23, 59), ("bgm_opening", 24, 0, 24, 0),
        };
        /// <summary>
        /// The colours are in the order night, sunrise, daytime and sunset, which is how Build
        /// hands them to SunLightSystem.
        /// </summary>
        public static readonly Color[] LightColors = { new Color(0.35f, 0.4f, 0.7f), new Color(1f, 0.85f, 0.7f), Color.white, new Color(1f, 0.65f, 0.45f) };

        /// <summary>
        /// Each call rewrites the static fields and clears ExtraPanels, so a rebuild does not keep
        /// the previous build's UI references.
        /// </summary>
        public static void Build()
        {
            // MainManager first: SceneSwitchCtrl.Awake reads it; GameEventManager and the clock before the light that reads them
            var main = Add<MainManager>(Obj("MainManager"));
            Add<GameEventManager>(Obj("GameEventManager"));
            var timer = Add<GameTimer>(Obj("GameTimer"));
            // The time-section event sits on the clock's own object and carries id 11.
            var section = Add<GameSingleEventV3>(timer.gameObject);
            section.EventID = EventTimeSection;
            Set(timer, "eventCurTimeSection", section);
            var sun = Add<SunLightSystem>(Obj("SunLightSystem"));
            sun.mySunLightMode = SunLightMode.UseRealTime;
            // GlobalLight is a separate object carrying a Light2D; the sun system only holds a
            // reference to it.
            Set(sun, "globalLight", Add<Light2D>(Obj("GlobalLight")));
            Set(sun, "colorNight", LightColors[0]);
            Set(sun, "colorSunrise", LightColors[1]);
            Set(sun, "colorDaytime", LightColors[2]);
            Set(sun, "colorSunset", LightColors[3]);
            // Built here because the settings volume slider in BuildMainUI is wired to
            // bgm.UpdateBGMVolume.
            var bgm = BuildBgm();
            Set(main, "MyBgmManager", bgm);
            Add<ItemXMLDataManager>(Obj("ItemXMLDataManager"));
            Set(Add<ItemPoolManager>(Obj("ItemPoolManager")), "itemNoneOption", GameAssets.ItemNone);
            var player = Add<PlayerDataManager>(Obj("PlayerDataManager"));
            Set(player, "sampleCoinSceneAnimCtrl", GameAssets.CoinAddAnim);
            Add<BlogPoolManager>(Obj("BlogPoolManager"));
            // Kept for the sound-effect volume slider in the settings panel.
            var sfx = TitleScene.BuildSoundEfx();

            // CameraCtrl and CameraMover go on the existing main camera's object, and MainManager
            // keeps the CameraCtrl.
            var camGo = MainCamera().gameObject;
            main.MyCamera = Add<CameraCtrl>(camGo);
            Add<CameraMover>(camGo);

            var touch = Add<TouchManager>(Obj("TouchManager"));
            // Only layer 8 is in this mask (256), so by default taps reach only objects placed on
            // that layer, such as those made by Clickable.
            Set(touch, "defaultInteractableLayer", (LayerMask)(1 << InteractableLayer));
            Set(touch, "movObjLayer", (LayerMask)(1 << MovableLayer));
            Set(main, "MyTouchManager", touch);

            // The world canvas is a plain object, not a UI element; coin animations and the
            // in-scene coin wait text are parented to it.
            var world = Obj("WorldSpaceCanvas");
            Set(main, "WorldSpaceCanvas", world);
            Set(player, "coinAnimHolder", world.transform);
            var screen = UI("ScreenSpaceCanvas");
            // the canvas in the game's design units: 640 wide, scaled to the screen's width
            screen.GetComponent<RectTransform>().sizeDelta = new Vector2(640f, 640f * Screen.height / Screen.width);
            Set(main, "ScreenSpaceCanvas", screen);

            // A single black mask is shared by the sub-scene switcher, the main button mode ctrl
            // and the UI manager.
            var mask = Add<ScreenMaskCtrl>(UI("ScreenMaskCtrl", screen.transform));
            var maskImage = Add<Image>(UI("Mask", mask.transform));
            maskImage.color = Color.black;
            Set(mask, "myMask", maskImage);

            var switcher = Add<SceneSwitchCtrl>(Obj("SubScenes"));
            Set(switcher, "myMaskCtrl", mask);
            Set(main, "MySceneSwitchCtrl", switcher);
            // Sub-scenes are made in one pass and gates in a second, because a gate can point at a
            // sub-scene with a higher index that the first loop has not yet created.
            var subscenes = new SubSceneObj[Subscenes.Length];
            for (int i = 0; i < Subscenes.Length; i++)
            {
                subscenes[i] = Add<SubSceneObj>(Obj("SubScene" + SubsceneNames[i], switcher.transform));
                // The id equals the array index, which the gates' targets and
                // MapNodeBtn.targetSubsceneID also use.
                subscenes[i].MySubsceneID = i;
                // The camera bounds are empty child objects placed at the sub-scene's x limits,
                // with y and z at 0.
                Obj("xBoundLeft", subscenes[i].transform).transform.position = new Vector3(Subscenes[i].left, 0, 0);
                Obj("xBoundRight", subscenes[i].transform).transform.position = new Vector3(Subscenes[i].right, 0, 0);
            }
            for (int i = 0; i < Subscenes.Length; i++)
                foreach (int target in Subscenes[i].gates)
                {
                    // A gate to a lower index sits one unit inside the left bound, otherwise one
                    // unit inside the right. In Yard (−8 to 8), GateToHome is at x = −7 and
                    // GateToShop at x = 7, both at y = −1 with a 1.5 × 2.5 box.
                    var gate = Clickable("GateTo" + SubsceneNames[target], subscenes[i].transform,
                        new Vector3(target < i ? Subscenes[i].left + 1f : Subscenes[i].right - 1f, -1f, 0), new Vector2(1.5f, 2.5f));
                    var btn = Add<SceneSwitchGateBtn>(gate);
                    // Each gate is interactable from the start and is handed the SubSceneObj it
                    // leads to.
                    btn.IsInteractable = true;
                    Set(btn, "myTargetSubscene", subscenes[target]);
                }
            Set(Add<SceneSwitchSensor>(Obj("SceneSwitchSensor")), "mySceneSwitchCtrl", switcher);

            // what shows only at some times of day, and a lamp that lights at night
            TimeObject("Fireflies", subscenes[1].transform, SunLightMode.Night);
            // A schedule can list several modes: butterflies are present at both sunrise and
            // daytime.
            TimeObject("Butterflies", subscenes[1].transform, SunLightMode.Sunrise, SunLightMode.Daytime);
            TimeObject("SunsetGlow", subscenes[3].transform, SunLightMode.Sunset);
            var coins = Add<CoinProductionManager>(Obj("CoinProductionManager"));
            Set(coins, "sampleCoinObj", GameAssets.CoinPack);
            Set(coins, "transCoinStorage", Obj("CoinStorage", subscenes[0].transform).transform);
            // The cool-down is 3600 seconds, one hour.
            Set(coins, "CoolDownTimeInSec", 3600);
            var coinSpot = Add<CoinSpawnPlaceCtrl>(Obj("CoinSpot", subscenes[0].transform));
            // The coin spot is at (1.5, −1), inside Home's −4 to 4 bounds.
            coinSpot.transform.position = new Vector3(1.5f, -1f, 0);
            // The in-scene wait reminder lives on the world canvas, and its text sits under the
            // reminder object the ctrl is given.
            var waitInScene = Add<CoinWaitTimeInSceneCtrl>(Obj("CoinWaitTime", world.transform));
            var waitReminder = Obj("CoinWaitReminder", waitInScene.transform);
            Set(waitInScene, "reminderObj", waitReminder);
            Set(waitInScene, "myText", Label("TextCoinWaitTime", waitReminder.transform, ""));
            Set(coins, "myWaitTimeReminderInScene", waitInScene);
            // Kept in a static field for BuildMainUI, which attaches the map's wait display to
            // this same manager, so this line must run before BuildMainUI.
            coinsForMap = coins;

            // The retailer goes on the beach, with its purchase animation on the screen canvas,
            // and is later passed to StoryScene.Build.
            var retailer = BuildRetailer(subscenes[3].transform, screen.transform);

            // The lamp in Yard is given its light as a child object to switch.
            var lamp = Add<FurnitureLight>(Obj("StreetLamp", subscenes[1].transform));
            Set(lamp, "myLight", Obj("StreetLampLight", lamp.transform));

            var init = Add<SceneInitManager>(Obj("SceneInitManager"));
            // The initializer uses BuildMode and starts in sub-scene 1 (Yard), with the camera's
            // opening position at x = −5 inside Yard.
            init.gameInitMode = SceneInitManager.InitModes.BuildMode;
            Set(init, "initSubSceneID", 1);
            init.transCameraOpeningPos = Obj("CameraOpeningPos", subscenes[1].transform).transform;
            init.transCameraOpeningPos.position = new Vector3(-5f, 0, 0);
            Set(main, "MySceneInitManager", init);

            // Returns the bag ctrl that DecoScene.Build takes. Its side effects on mainUI, adPage
            // and welcomePage feed the next lines.
            var bag = BuildMainUI(main, screen.transform, world.transform, mask, bgm, sfx);
            DecoScene.Build(System.Array.ConvertAll(subscenes, x => x.transform), screen.transform, bag);
            // panels that other parts of the scene add (the music instrument's) are the main UI's too
            Set(mainUI, "myMainPanelCtrls", ((MainPanelCtrlBase[])typeof(MainUIManager).GetField("myMainPanelCtrls", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(mainUI)).Concat(ExtraPanels).ToArray());
            DialogueScene.Build(System.Array.ConvertAll(subscenes, x => x.transform), world.transform, screen.transform);
            StoryScene.Build(System.Array.ConvertAll(subscenes, x => x.transform), screen.transform, mainUI, retailer, adPage, welcomePage);
        }

        /// <summary>
        /// Set in Build and read in BuildMainUI.
        /// </summary>
        static CoinProductionManager coinsForMap;
        /// <summary>
        /// Set in BuildMainUI and passed to StoryScene.Build.
        /// </summary>
        static MainPanelCtrlBase adPage, welcomePage;
        static MainUIManager mainUI;
        /// <summary>
        /// Public so that other builders can add panels. It is cleared in BuildMainUI and merged
        /// into the UI's panel list in Build.
        /// </summary>
        public static readonly System.Collections.Generic.List<MainPanelCtrlBase> ExtraPanels = new System.Collections.Generic.List<MainPanelCtrlBase>();

        /// <summary>
        /// The beach retailer: three spots, each kept in its own event, refreshed at 0:00 and 12:00; the kinds each offers,
        /// as the goods code shows them: food and small things; furniture (by its piece); papers, food and small things.
        /// </summary>
        static RetailerCtrl BuildRetailer(Transform beach, Transform screen)
        {
            var retailer = Add<RetailerCtrl>(Obj("BeachRetailer", beach));
            Set(retailer, "sampleGoodsAtScene", GameAssets.Goods);
            Set(retailer, "sampleNpcFog", GameAssets.Fog);
            Set(retailer, "timeToRefreshItems", new[] { 0, 12 });
            ItemTypeTag[][] kinds =
            {
                new[] { ItemTypeTag.Food, ItemTypeTag.Others },
                new[] { ItemTypeTag.FloorFurniture, ItemTypeTag.Carpet, ItemTypeTag.WallFurniture },
                new[] { ItemTypeTag.FloorPaper, ItemTypeTag.WallPaper, ItemTypeTag.Food, ItemTypeTag.Others },
            };
            // Spots and their events are parallel arrays: spot i is kept in event
            // EventFirstRetailerSpot + i, giving ids 21, 22 and 23.
            var spots = new RetailerCtrl.RetailerGoodsSpot[3];
            var states = new GameSingleEventV3[3];
            for (int i = 0; i < spots.Length; i++)
            {
                var spot = Obj("GoodsSpot" + (i + 1), retailer.transform);
                // The spots are at x = −2, 0 and 2, all at y = −1.5.
                spot.transform.position = new Vector3(-2f + 2f * i, -1.5f, 0);
                // The sold-out tag starts hidden under its spot.
                var soldOut = Obj("SoldOut" + (i + 1), spot.transform, active: false);
                Add<SpriteRenderer>(soldOut).sprite = Art("sold_out_tag");
                // Spot i gets the kinds in row i of the table above.
                spots[i] = new RetailerCtrl.RetailerGoodsSpot { OrRequirements = kinds[i], transSpotPos = spot.transform, soldOutTags = soldOut };
                states[i] = Add<GameSingleEventV3>(spot);
                states[i].EventID = EventFirstRetailerSpot + i;
            }
            Set(retailer, "goodsSpots", spots);
            Set(retailer, "myItemsState", states);
            var purchase = Add<OnPurchaseUIAnimCtrl>(UI("PurchaseAnim", screen));
            var purchaseAnimator = Add<Animator>(purchase.gameObject);
            // As this file uses it, each On names a clip, its length in seconds, optionally what
            // it sets on the object, and the message and argument it sends. Here a one-second
            // OnPurchase clip sends OnPurachseUIAnimDone_UsedByAnimEvent with no argument.
            purchaseAnimator.controller = new AnimatorController().On("OnPurchase", 1f, ("OnPurachseUIAnimDone_UsedByAnimEvent", null));
            Set(purchase, "myAnimCtrl", purchaseAnimator);
            Set(purchase, "itemImage", Add<Image>(UI("PurchasedItem", purchase.transform)));
            Set(retailer, "purchaseAnimCtrl", purchase);
            return retailer;
        }

        /// <summary>
        /// Adds an ObjBasedOnTimeSec to a new empty object and gives it the listed sun modes as its
        /// presence schedule.
        /// </summary>
        static void TimeObject(string name, Transform parent, params SunLightMode[] when) =>
            Set(Add<ObjBasedOnTimeSec>(Obj(name, parent)), "presenceSchedule", when);

        static BgmManager BuildBgm()
        {
            var bgm = Add<BgmManager>(Obj("BgmManager"));
            // There is one schedule piece and one child AudioSource per Music entry, with matching
            // indices.
            var pieces = new BgmManager.BgmSchedulePiece[Music.Length];
            for (int i = 0; i < Music.Length; i++)
            {
                var source = Add<AudioSource>(Obj(Music[i].clip, bgm.transform));
                // Each clip is requested by its entry name with a length of 180 seconds, and it
                // loops.
                source.clip = Clip(Music[i].clip, 180f);
                source.loop = true;
                // With playOnAwake off, a piece sounds only when BgmManager plays it.
                source.playOnAwake = false;
                pieces[i] = new BgmManager.BgmSchedulePiece { StartHour = Music[i].h0, StartMin = Music[i].m0, EndHour = Music[i].h1, EndMin = Music[i].m1, bgmAtThisTime = source };
            }
            Set(bgm, "MyBgmSchedule", pieces);
            // Music.Length − 1 is index 4, the bgm_opening entry.
            Set(bgm, "openingBgmIdx", Music.Length - 1);
            // All the pieces share one output group named BGM on a mixer named MainMixer.
            bgm.myBGMOutput = new AudioMixerGroup { name = "BGM", audioMixer = new AudioMixer { name = "MainMixer" } };
            return bgm;
        }

        /// <summary>A world object a tap reaches: tag "Clickable" on the interactable layer, with a box collider.</summary>
        public static GameObject Clickable(string name, Transform parent, Vector3 position, Vector2 size)
        {
            var go = Obj(name, parent);
            go.tag = "Clickable";
            // The layer must be InteractableLayer for TouchManager's default mask (256) to reach
            // the box collider.
            go.layer = InteractableLayer;
            go.transform.position = position;
            Add<BoxCollider2D>(go).size = size;
            return go;
        }

        static MainPanelCtrl_Inventory BuildMainUI(MainManager main, Transform screen, Transform world, ScreenMaskCtrl mask, BgmManager bgm, SoundEfxManager sfx)
        {
            var uiGo = UI("MainUI", screen);
            Add<CanvasGroup>(uiGo);
            // Also kept in the static mainUI for the panel merge and StoryScene.Build in Build.
            var ui = mainUI = Add<MainUIManager>(uiGo);
            Set(main, "MyUIManager", ui);
            Set(ui, "scrMaskCtrl", mask);
            // Reuses the loading page's detail panel builder, this time parented under MainUI.
            ui.myItemDetailPanel = LoadingPageScene.ItemDetailPanel(uiGo.transform);

            // The background button starts hidden, and a click calls
            // OnPanelSurroundingClicked(true).
            var background = Btn("BtnBackground", uiGo.transform, null, () => ui.OnPanelSurroundingClicked(true), active: false);
            Set(ui, "myBackgroundBtn", background.gameObject);

            var money = Add<MoneyDisplayCtrl>(UI("MoneyDisplay", uiGo.transform));
            Set(money, "moneyTxt", Label("TextCoins", money.transform, "0"));
            Set(ui, "myMoneyDisplayCtrl", money);

            // the bottom buttons (map, handbook, deco) with their mode ctrl, and the upper buttons (settings)
            var bottom = ButtonBar("MainBtns", uiGo.transform);
            // The mode ctrl lives on the bottom bar's own object and is given its buttons further
            // down.
            var modes = Add<MainBtnModeCtrl>(bottom.gameObject);
            Set(ui, "myMainBtnAnimCtrl", bottom);
            var upper = ButtonBar("UpperBtns", uiGo.transform);
            Set(ui, "myUpperBtnAnimCtrl", upper);
            Set(modes, "myMaskCtrl", mask);

            var panels = UI("Panels", uiGo.transform);
            // Each Panel call makes a button on a bar plus its panel under Panels. The map and
            // settings use the base ctrl type, while the handbook and bag use their own.
            var map = Panel<MainPanelCtrlBase>("BtnMap", bottom.transform, "地图", MainPanelType.MapPanel, panels.transform, "PanelMap");
            var book = Panel<MainPanelCtrl_Handbook>("BtnHandbook", bottom.transform, "手账", MainPanelType.Handbook, panels.transform, "PanelHandbook");
            var settings = Panel<MainPanelCtrlBase>("BtnSettings", upper.transform, "设置", MainPanelType.SettingsPanel, panels.transform, "PanelSettings");
            var settingsPanel = GetPanel(settings).transform;
            Label("TextBgmVolume", settingsPanel, "音乐");
            // the sliders stand at the kept volumes, the preferences that BgmManager.Start hands back to the mixer
            var prefs = SaveLoadRelated.GameSaveManager.Instance.SysPrefData;
            // Each slider is tied to the manager whose volume it sets: music to bgm, effects to
            // sfx.
            VolumeSlider("SliderBgmVolume", settingsPanel, prefs.bgmVolumePref, bgm.UpdateBGMVolume);
            Label("TextSoundEfxVolume", settingsPanel, "音效");
            VolumeSlider("SliderSoundEfxVolume", settingsPanel, prefs.soundEfxVolumePref, sfx.UpdateSoundEfxVolume);
            var bag = Panel<MainPanelCtrl_Inventory>("BtnBag", bottom.transform, "背包", MainPanelType.InventoryPanel, panels.transform, "PanelInventory");
            BuildBag(GetPanel(bag));
            // The mini-game's button is placed under Panels instead of a bar and is made inactive;
            // the yard station below is given the ctrl instead.
            var miniGame = Panel<MainPanelCtrlBase>("BtnMiniGame", panels.transform, null, MainPanelType.MiniGamePanel, panels.transform, "PanelMiniGame");
            miniGame.gameObject.SetActive(false);
            BuildMiniGame(GetPanel(miniGame), world.transform);
            // Found by the name Build gave it ("SubScene" + "Yard"). GameObject.Find skips
            // inactive objects, so the sub-scene must exist and be active when this runs.
            var station = Clickable("MiniGameStation", GameObject.Find("SubSceneYard").transform, new Vector3(2f, -1f, 0), new Vector2(1.5f, 1.5f));
            Set(Add<MiniGameStationCtrl>(station), "panelMiniGame", miniGame);
            // pages that the story opens: the ad's loading page and the beach's welcome page
            adPage = Panel<MainPanelCtrlBase>("BtnAdLoading", panels.transform, null, MainPanelType.AdLoadingPage, panels.transform, "PanelAdLoading");
            adPage.gameObject.SetActive(false);
            Label("Text", GetPanel(adPage).transform, "广告加载中…");
            welcomePage = Panel<MainPanelCtrlBase>("BtnWelcome", panels.transform, null, MainPanelType.WelcomePage, panels.transform, "PanelWelcome");
            welcomePage.gameObject.SetActive(false);
            Label("Text", GetPanel(welcomePage).transform, "欢迎来到团子的小岛！");
            // The UI's panel list in this order; Build later appends ExtraPanels to it.
            Set(ui, "myMainPanelCtrls", new MainPanelCtrlBase[] { bag, map, book, settings, miniGame, adPage, welcomePage });
            // The list is static and outlives a build. Clearing it here, before DecoScene.Build
            // runs, keeps panels from an earlier build out of this one's list.
            ExtraPanels.Clear();
            Set(modes, "btnMap", map.gameObject);
            Set(modes, "btnHandbook", book.gameObject);
            // The deco mode and deco done buttons call the mode ctrl's own handlers.
            Set(modes, "btnDecoMode", Btn("BtnDecoMode", bottom.transform, "装修", modes.OnClickDecorationMode).gameObject);
            Set(modes, "btnDecoDone", Btn("BtnDecoDone", bottom.transform, "完成", modes.OnClickDecorationDone).gameObject);

            // the handbook's reminder dot, kept in event 13
            var marker = UI("ReminderMarker", book.transform);
            Set(book, "myReminderMarker", marker);
            var reminder = Add<BlogReminderCtrl>(Obj("BlogReminderCtrl"));
            var reminderEvent = Add<GameSingleEventV3>(reminder.gameObject);
            // Id 13 is EventHandbookReminder's value.
            reminderEvent.EventID = 13;
            Set(reminder, "myReminderState", reminderEvent);
            Set(reminder, "blogMenuCtrl", book);

            BuildMap(GetPanel(map));
            // The map's coin display has a waiting part with a countdown text and a ready part. It
            // goes to the same coin manager that coinsForMap holds.
            var mapWait = Add<CoinWaitTimeOnMapCtrl>(UI("CoinWaitOnMap", GetPanel(map).transform));
            var coinWait = UI("CoinWaiting", mapWait.transform);
            Set(mapWait, "coinWaitObj", coinWait);
            Set(mapWait, "myText", Label("TextCoinWaitOnMap", coinWait.transform, ""));
            var coinReady = UI("CoinReady", mapWait.transform);
            Label("Text", coinReady.transform, "金币已就绪");
            Set(mapWait, "coinReadyObj", coinReady);
            Set(coinsForMap, "myWaitTimeReminderOnMap", mapWait);

            // the blog activation the bag and the story report to, with its entries
            var blogs = Add<BlogActivationManager>(Obj("BlogActivationManager"));
            var blogHolder = UI("BlogHolder", GetPanel(book).transform);
            Set(blogs, "blogHolder", blogHolder.transform);
            Set(blogs, "myScrollRect", Add<ScrollRect>(blogHolder));
            Set(blogs, "myReminderCtrl", reminder);
            // Given an empty array rather than null.
            Set(blogs, "myAttachedEvents", new GameSingleEventV3[0]);
            // BlogScene.Build adds the entries to this manager.
            BlogScene.Build(blogs);
            var newBlog = Add<NewBlogAnimManager>(Obj("NewBlogAnimManager", screen));
            var section = UI("NewBlogSection", newBlog.transform);
            Set(newBlog, "mySectionParent", section);
            // The pop-up chain is: the manager holds a section, the section holds the animated
            // ctrl, and the ctrl holds the animator and its own blog holder.
            var newBlogAnim = Add<NewBlogAnimCtrl>(UI("NewBlogAnim", section.transform));
            var newBlogAnimator = Add<Animator>(newBlogAnim.gameObject);
            // the page fades in, then flies into the book and is gone from the screen
            Add<CanvasGroup>(newBlogAnim.gameObject);
            newBlogAnimator.controller = new AnimatorController()
                .On("FadeIn", 0.5f, g => g.GetComponent<CanvasGroup>().alpha = 1f, ("OnFadeInDone_UsedByAnim", null))
                .On("ToBook", 0.5f, g => g.GetComponent<CanvasGroup>().alpha = 0f, ("OnToBookDone_UsedByAnim", null));
            Set(newBlogAnim, "myAnimCtrl", newBlogAnimator);
            Set(newBlog, "myBlogAnimCtrl", newBlogAnim);
            // the pop-up shows its own copy of the new entry's page
            Set(newBlog, "blogHolder", UI("NewBlogHolder", newBlogAnim.transform).transform);
            Set(blogs, "myNewBlogAnimManager", newBlog);

            // The resume page is a hidden panel on the screen canvas whose text fades in and out;
            // MainManager keeps its ctrl.
            var resume = Add<TitlePanelCtrl_FadeText>(Obj("ResumePageCtrl", screen));
            var resumePage = UI("PanelResumeWaiting", screen, active: false);
            var resumeText = Label("Text", resumePage.transform, "正在重新连接服务器");
            // The fade ctrl is added to the same object as this CanvasGroup.
            Add<CanvasGroup>(resumeText.gameObject);
            Set(resume, "MyPanelParent", resumePage);
            Set(resume, "myTextFadeCtrl", Add<TitleTextFadeInOutCtrl>(resumeText.gameObject));
            Set(main, "MyResumePageCtrl", resume);
            // Returns the bag ctrl for DecoScene.Build.
            return bag;
        }

        static void VolumeSlider(string name, Transform parent, float value, UnityEngine.Events.UnityAction<float> onChanged)
        {
            var slider = Add<Slider>(UI(name, parent));
            // The value is set before the listener is attached, so this first assignment calls
            // nothing; later moves call onChanged with the new value.
            slider.value = value;
            slider.onValueChanged.AddListener(onChanged);
        }

        static MainUIBtnAnimCtrl ButtonBar(string name, Transform parent)
        {
            var go = UI(name, parent);
            var bar = Add<MainUIBtnAnimCtrl>(go);
            var animator = Add<Animator>(go);
            // the clips fade the bar's group in or out
            System.Action<GameObject> shown = g => g.GetComponent<CanvasGroup>().alpha = 1f, hidden = g => g.GetComponent<CanvasGroup>().alpha = 0f;
            animator.controller = new AnimatorController()
                .On("FadeIn", 0.3f, shown, ("OnAnimDone", MainUIBtnAnimCtrl.AnimState.Shown))
                .On("FadeOut", 0.3f, hidden, ("OnAnimDone", MainUIBtnAnimCtrl.AnimState.Hidden))
                .On("InstantlyShown", 0f, shown)
                .On("InstantlyHidden", 0f, hidden);
            Set(bar, "myAnimCtrl", animator);
            Set(bar, "myCanvasGroup", Add<CanvasGroup>(go));
            return bar;
        }

        /// <summary>A main button and its panel: the button's onClick asks MainUIManager to open or close it.</summary>
        public static T Panel<T>(string button, Transform bar, string label, MainPanelType type, Transform panels, string panelName) where T : MainPanelCtrlBase
        {
            // The button is made without a callback, and the ctrl's handler is attached once the
            // ctrl exists.
            var btn = Btn(button, bar, label, null);
            var ctrl = Add<T>(btn.gameObject);
            btn.onClick.AddListener(ctrl.OnMyUIButtonClicked);
            ctrl.MyPanelType = type;
            Set(ctrl, "btnImage", btn.GetComponent<Image>());
            // Sprites are looked up by the button name plus a suffix, for example BtnMap_unclicked
            // and BtnMap_clicked.
            Set(ctrl, "btnImageUnclicked", Art(button + "_unclicked"));
            Set(ctrl, "btnImageClicked", Art(button + "_clicked"));
            // Each panel gets its own MainPanelAnimCtrl with an animator from
            // TitleScene.PanelAnimator.
            var panel = UI(panelName, panels);
            var anim = Add<MainPanelAnimCtrl>(panel);
            Set(anim, "myAnimCtrl", TitleScene.PanelAnimator(panel));
            Set(ctrl, "MyPanelParent", panel);
            Set(ctrl, "myPanelAnimCtrl", anim);
            return ctrl;
        }

        /// <summary>
        /// Reads the private MyPanelParent field by reflection, the same field Panel sets, to reach
        /// a panel object from its ctrl.
        /// </summary>
        public static GameObject GetPanel(MainPanelCtrlBase ctrl) => (GameObject)typeof(MainPanelCtrlBase)
            .GetField("MyPanelParent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ctrl);

        /// <summary>
        /// Eight cards use CardCount / 2 = 4 face sprites, card_face_1 to card_face_4.
        /// </summary>
        public const int CardCount = 8;

        /// <summary>The flip-card mini-game: description and Start, the cards with their flip and clear animations, the reward and Claim.</summary>
        static void BuildMiniGame(GameObject panel, Transform world)
        {
            // The manager goes on the panel itself, and the panel's own Image serves as its
            // background.
            var manager = Add<MiniGameManager>(panel);
            Set(manager, "imgBackGround", Add<Image>(panel));
            var description = UI("PanelDescription", panel.transform);
            Label("TextDescription", description.transform, "翻开两张相同的卡片就能消除它们，60秒内消除全部卡片吧！");
            var start = Btn("BtnStartMiniGame", description.transform, "", manager.StartMiniGame);
            Set(manager, "panelDescription", description);
            Set(manager, "btnStartMiniGame", start);
            Set(manager, "txtBtnStartMiniGame", start.GetComponentInChildren<Text>());
            Set(manager, "strStartGame", "开始游戏");
            Set(manager, "strWaitTillTomorrow", "今天已经玩过了，明天再来吧");
            // The coin position is a world object at (4, 0), handed to the manager.
            var addCoinPos = Obj("MiniGameCoinPos", world);
            addCoinPos.transform.position = new Vector3(4f, 0f, 0);
            Set(manager, "transAddCoinPos", addCoinPos.transform);
            // The last-played day is kept in event 14.
            var lastPlayed = Add<GameSingleEventV3>(Obj("EventMiniGameLastPlayedDay"));
            lastPlayed.EventID = EventMiniGameLastPlayedDay;
            Set(manager, "eventLastPlayedXday", lastPlayed);

            var window = UI("PanelGameWindow", panel.transform);
            var game = Add<FlipCardGameCtrl>(window);
            Set(manager, "panelGameWindow", window);
            Set(game, "myMiniGameManager", manager);
            Set(game, "myTimerText", Label("TextTimer", window.transform, ""));
            Set(game, "readyText", "记住它们！");
            Set(game, "startText", "开始！");
            Set(game, "gamePassText", "全部消除！");
            Set(game, "gameEndText", "时间到！");
            var faces = new Sprite[CardCount / 2];
            for (int i = 0; i < faces.Length; i++) faces[i] = Art("card_face_" + (i + 1));
            Set(game, "myCardImageList", faces);
            var cards = new FlipCardSingleCtrl[CardCount];
            for (int i = 0; i < CardCount; i++)
            {
                var btn = Btn("Card" + (i + 1), window.transform, null, null);
                // Each card is its own button, and a click calls card.Flip.
                var card = Add<FlipCardSingleCtrl>(btn.gameObject);
                btn.onClick.AddListener(card.Flip);
                card.myFrontImg = Add<Image>(UI("FrontImage", btn.transform));
                // The front image starts disabled, so the cards begin face down.
                card.myFrontImg.enabled = false;
                // The private phase is read when the Flip clip runs, not when the card is built.
                // The front shows only if the phase's name is FlippingToFront, and because card is
                // declared inside the loop, each action holds its own card.
                var phase = typeof(FlipCardSingleCtrl).GetField("myCardPhase", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                // the card's animator: the front shows while it turns up and hides while it turns down or clears
                Add<Animator>(btn.gameObject).controller = new AnimatorController()
                    .On("Flip", 0.3f, g => card.myFrontImg.enabled = phase.GetValue(card).ToString() == "FlippingToFront", ("OnFlipAnimFinished", null))
                    .On("Clear", 0.3f, g => card.myFrontImg.enabled = false, ("OnCardFinishClear", null));
                cards[i] = card;
            }
            Set(game, "myCardList", cards);

            // The reward panel holds the end text, the reward and time labels with their values,
            // and a claim button that calls manager.ClaimReward.
            var reward = UI("PanelReward", panel.transform);
            Set(game, "txtEndGame", Label("TextEndGame", reward.transform, ""));
            Label("TextRewardLabel", reward.transform, "奖励金币");
            Set(manager, "txtRewardValue", Label("TextRewardValue", reward.transform, ""));
            Label("TextTimeUsedLabel", reward.transform, "用时（秒）");
            Set(manager, "txtTimeUsedValue", Label("TextTimeUsedValue", reward.transform, ""));
            Btn("BtnClaimReward", reward.transform, "领取", manager.ClaimReward);
            Set(manager, "panelReward", reward);
        }

        static void BuildBag(GameObject panel)
        {
            // The inventory UI and the leave listener share the bag panel's object.
            var inventory = Add<PlayerInventoryUI>(panel);
            Add<Listener_PanelOnLeave>(panel);
            // Slots are built from GameAssets.InventorySlot into a grid inside a scroll view.
            var scroll = Add<ScrollRect>(UI("SlotScroll", panel.transform));
            var grid = UI("SlotGrid", scroll.transform);
            Add<GridLayoutGroup>(grid);
            Set(inventory, "rectSlotParent", grid.transform);
            Set(inventory, "sampleSlot", GameAssets.InventorySlot);
            Set(inventory, "panelScrollCtrl", scroll);
        }

        static void BuildMap(GameObject panel)
        {
            var nodes = UI("MapNodes", panel.transform);
            // There is one label per sub-scene, in SubsceneNames order.
            string[] labels = { "家", "院子", "商店", "海滩" };
            for (int i = 0; i < SubsceneNames.Length; i++)
            {
                var btn = Btn("MapNode" + SubsceneNames[i], nodes.transform, labels[i], null);
                // The nodes are at x = −300, −100, 100 and 300, with y alternating 0, 100, 0, 100.
                btn.transform.localPosition = new Vector3(-300 + 200 * i, 100 * (i % 2), 0);
                var node = Add<MapNodeBtn>(btn.gameObject);
                // The target is the sub-scene id, which is the index in SubsceneNames.
                node.targetSubsceneID = i;
                btn.onClick.AddListener(node.OnMyAssociatedButtonIsClicked);
            }
            var marker = Add<MapCurPosIndicator>(UI("MapCurPos", panel.transform));
            Set(marker, "transNodesParent", nodes.transform);
            // The current-position marker reads the nodes under MapNodes and is given a posBias of
            // (0, 60).
            marker.posBias = new Vector2(0, 60);
        }
    }
}
