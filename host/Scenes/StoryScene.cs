/*
 * Wires the main game's story events into the loaded scene. Each story is a GameSingleEventV3
 * carrying its event ID, a talk component on the same object that points back at it, and a
 * conversation director whose sequences and phases tie event states to dialogue. Build runs the
 * spotlight, yard intro and home tutorial builders, then the ad and beach events. BuildSideStories
 * is called on its own and reuses a Jumbo director made elsewhere. Existing scene objects are
 * looked up by exact name through Named, and new anchor objects are put at fixed world positions
 * through Place.
 */
using System.Linq;
using AdRelated;
using DlgRelated;
using GameEventRelated;
using InventoryRelated;
using OpeningRelated;
using TutorialRelated;
using UIRelated;
using UnityEngine;
using static Host.SceneKit;
using static Host.Scenes.DialogueScene;

namespace Host.Scenes
{
    /// <summary>
    /// The main game's story steps: the tutorial spotlight, the beach opening (GEventBeachTalk) and the rewarded ad that
    /// Lulu offers in the yard (GEventAdTalk, RewardedAdsManager). Their talks are in DialogData_CN.xml.
    /// </summary>
    public static class StoryScene
    {
        /// <summary>Events: the opening (the home tutorial; 10 = done), the yard intro, the ad, the beach opening.</summary>
        public const int EventOpening = 30, EventYardIntro = 31, EventGooGoo = 45, EventBaobao = 46, EventDronePhase = 47, EventDroneLastTalkDay = 48,
            EventSauce = 40, EventYuanYangGuo = 41, EventSauceDay = 42, EventYuanYangGuoDay = 43, RedSauceItemId = 16, YellowSauceItemId = 17, YuanYangGuoItemId = 18,
            EventAdTalk = 60, EventBeachOpening = 70, GiftItemId = 13, LaunchBoxItemId = 23;

        /// <summary>
        /// The subscenes array is read at indices 0 (home), 1 (yard, also the ad) and 3 (beach), so
        /// it needs at least four entries or this throws IndexOutOfRangeException.
        /// </summary>
        public static void Build(Transform[] subscenes, Transform screen, MainUIManager ui, RetailerCtrl retailer, MainPanelCtrlBase adPage, MainPanelCtrlBase welcomePage)
        {
            BuildTutorialSpotlight(screen);
            BuildYardIntro(subscenes[1]);
            BuildHomeTutorial(subscenes[0], screen);

            // the rewarded ad: Lulu's talk, the ad's loading page, Unity Ads; the reward, and Lulu away until the next half day
            var ads = Add<RewardedAdsManager>(Obj("RewardedAdsManager"));
            Set(ads, "myAdInitializer", Add<AdInitializer>(Obj("AdInitializer")));
            Set(ads, "panelAdLoadPage", adPage);
            // The ad event sits under the yard subscene, next to the yard intro built above.
            var adEvent = Add<GameSingleEventV3>(Obj("AdTalk", subscenes[1]));
            adEvent.EventID = EventAdTalk;
            var adTalk = Add<GEventAdTalk>(adEvent.gameObject);
            adTalk.myAttachedEvent = adEvent;
            // Each phase's third argument points into this sequence array, and its tuple pairs an
            // event ID with a state: "ad watched" points at entry 3 with state 3, "ad failed to
            // load" at entry 4 with state 2, "ad not played" at entry 5 with state 4, and
            // "something went wrong" at entry 6 with state 99.
            adTalk.myDirector = Director("LuluAdTalk", 3, new[] { adEvent },
                new[] { Seq(new[] { 0 }, 1, 2), Seq(new[] { 1, 3 }), Seq(new[] { 2, 4 }), Seq(new[] { 5 }), Seq(new[] { 6 }), Seq(new[] { 7 }), Seq(new[] { 8 }) },
                Phase(0, "ask to watch an ad", 0, (EventAdTalk, -1, false)), Phase(1, "ad watched", 3, (EventAdTalk, 3, false)),
                Phase(1, "ad failed to load", 4, (EventAdTalk, 2, false)), Phase(1, "ad not played", 5, (EventAdTalk, 4, false)),
                Phase(1, "something went wrong", 6, (EventAdTalk, 99, false)));
            Set(adTalk, "AdNpcIds", new[] { Lulu });
            Set(adTalk, "timeToRefreshAd", new[] { 0, 12 });
            Set(adTalk, "myAdType", GEventAdTalk.AdType.ParkAd);

            // the beach opening: Jumbo welcomes the player, the retailer's gift is picked up, then the retailer opens for good
            var beach = subscenes[3];
            // The beach event lives under subscenes[3].
            var beachEvent = Add<GameSingleEventV3>(Obj("BeachOpening", beach));
            beachEvent.EventID = EventBeachOpening;
            var opening = Add<GEventBeachTalk>(beachEvent.gameObject);
            opening.myAttachedEvent = beachEvent;
            opening.myDirector = Director("BeachTalk", 4, new[] { beachEvent },
                new[] { Seq(new[] { 0 }), Seq(new[] { 1, 2 }) },
                Phase(0, "welcome to the beach", 0, (EventBeachOpening, -1, false)), Phase(0, "gift picked up", 1, (EventBeachOpening, 1, false)));
            // Passing false keeps the director's local position values instead of its world
            // position when it moves under the beach subscene.
            opening.myDirector.transform.SetParent(beach, false);
            Set(opening, "retailerCtrl", retailer);
            // Resources.Load returns null for a missing path, and the cast lets that null through,
            // so a wrong path leaves giftItem empty without an error here.
            Set(opening, "giftItem", (Item)Resources.Load("ItemPool/item_seafood_noodles", typeof(Item)));
            Set(opening, "itemDetailPanel", ui.myItemDetailPanel);
            // The gift spot is an empty object at (-2, -1) with a 1×1 collider, and that collider
            // is the click target of the first beach tutorial step.
            var giftSpot = Obj("TutorialGiftSpot", beach);
            giftSpot.transform.position = new Vector3(-2f, -1f, 0);
            var giftBox = Add<BoxCollider2D>(giftSpot);
            giftBox.size = new Vector2(1f, 1f);
            Set(opening, "tutorialOpenItemDetail", Set(Add<TutorialElem_SingleClick>(giftSpot), "worldSpaceCollider", giftBox));
            // The Buy button is found among the item detail panel's children, inactive ones
            // included. First throws if no child is named "BtnBuy".
            var buy = ui.myItemDetailPanel.GetComponentsInChildren<UnityEngine.UI.Button>(true).First(b => b.gameObject.name == "BtnBuy").transform;
            Set(opening, "tutorialBuyItem", Set(Add<TutorialElem_SingleClick>(buy.gameObject), "screenSpaceRect", buy.GetComponent<RectTransform>()));
            // Place sets world positions after parenting, so these x and y values are scene
            // coordinates, not offsets from the beach.
            Set(opening, "transTuanziPos", Place("BeachTuanziPos", beach, -4f, -1.5f));
            Set(opening, "transJumboPos", Place("BeachJumboPos", beach, 4f, -1.5f));
            Set(opening, "transTinyPos", Place("BeachTinyPos", beach, 5f, -1.5f));
            Set(opening, "panelWelcomePage", welcomePage);
            // NoodlePiece is a static field that nothing here assigns. Whatever it holds when
            // Build runs (null by default) is what gets stored.
            Set(opening, "animEatingGiftNoodle", NoodlePiece);
        }

        /// <summary>
        /// The side stories: GooGoo (Jumbo and Tiny outside the shop; the talk's branch follows whether the player has a launch
        /// box), Baobao (gives a wind bell), the drone (wakes up a phase after some game days from the last talk).
        /// </summary>
        public static void BuildSideStories(Transform[] subscenes, ConversationDirectorV2 jumboTalk)
        {
            // GooGoo's event goes under subscenes[2], so this method needs at least three
            // subscenes.
            var googooEvent = Add<GameSingleEventV3>(Obj("GooGooTalk", subscenes[2]));
            googooEvent.EventID = EventGooGoo;
            var googoo = Add<CharacterTalkRelated.GEventGooGooTalk>(googooEvent.gameObject);
            googoo.myAttachedEvent = googooEvent;
            googoo.myDirector = jumboTalk;
            googoo.myEventSensor = Sensor(googooEvent.gameObject, EventGooGoo, 0);
            Set(jumboTalk, "myAttachedEvents", new[] { googooEvent });
            // The talk receives the same DirectorData object the director holds, read out through
            // reflection.
            Set(googoo, "myDirectorData", GetDirectorData(jumboTalk));

            // Unlike GooGoo, Baobao's event object gets no parent argument.
            var baobaoEvent = Add<GameSingleEventV3>(Obj("BaobaoTalk"));
            baobaoEvent.EventID = EventBaobao;
            var baobao = Add<CharacterTalkRelated.GEventBaobaoTalk>(baobaoEvent.gameObject);
            baobao.myAttachedEvent = baobaoEvent;
            // GooGoo's sensor waits for state 0 of its event, while Baobao's waits for state 1.
            baobao.myEventSensor = Sensor(baobaoEvent.gameObject, EventBaobao, 1);
            baobao.myDirector = Director("BaobaoTalk", 7, new[] { baobaoEvent }, new[] { Seq(new[] { 0, 1 }), Seq(new[] { 2 }) },
                Phase(0, "a gift", 0, (EventBaobao, -1, false)), Phase(0, "after the gift", 1, (EventBaobao, 2, false)));
            Set(baobao, "itemWindBell", (Item)Resources.Load("ItemPool/item_wind_bell", typeof(Item)));

            var droneEvent = Add<GameSingleEventV3>(Obj("DroneTalk"));
            droneEvent.EventID = EventDronePhase;
            // A second event object with its own ID is nested under the drone's and handed to the
            // drone talk as eventXdayOfLastTalk.
            var lastTalkDay = Add<GameSingleEventV3>(Obj("DroneLastTalkDay", droneEvent.transform));
            lastTalkDay.EventID = EventDroneLastTalkDay;
            var drone = Add<CharacterTalkRelated.GEventDroneTalk>(droneEvent.gameObject);
            drone.myAttachedEvent = droneEvent;
            drone.myDirector = Director("DroneTalk", 8, new[] { droneEvent }, new[] { Seq(new[] { 0 }), Seq(new[] { 1 }), Seq(new[] { 2 }), Seq(new[] { 3 }) },
                Phase(0, "asleep", 0, (EventDronePhase, -1, false)), Phase(0, "stirring", 1, (EventDronePhase, 0, false)),
                Phase(0, "up", 2, (EventDronePhase, 1, false)), Phase(0, "awake", 3, (EventDronePhase, 2, false)));
            Set(drone, "eventXdayOfLastTalk", lastTalkDay);
            Set(drone, "awakePhaseDays", new[] { 1, 2 });

            // PingPang: a sauce to recommend (by the sauces owned; a day after, a gift of bamboo rice), then a yuan-yang pot to share
            var sauceEvent = Add<GameSingleEventV3>(Obj("PingPangTalk"));
            sauceEvent.EventID = EventSauce;
            var potEvent = Add<GameSingleEventV3>(Obj("EventYuanYangGuo", sauceEvent.transform));
            potEvent.EventID = EventYuanYangGuo;
            var sauceDay = Add<GameSingleEventV3>(Obj("EventSauceDay", sauceEvent.transform));
            sauceDay.EventID = EventSauceDay;
            var potDay = Add<GameSingleEventV3>(Obj("EventYuanYangGuoDay", sauceEvent.transform));
            potDay.EventID = EventYuanYangGuoDay;
            var pingpang = Add<CharacterTalkRelated.GEventPingPangTalk>(sauceEvent.gameObject);
            pingpang.myAttachedEvent = sauceEvent;
            // The sensor is filled by hand because it watches two events and several states each,
            // while the Sensor helper takes one event and one state.
            pingpang.myEventSensor = Add<GameEventSensor>(sauceEvent.gameObject);
            pingpang.myEventSensor.eventWatchList = new[]
            {
                new GameEventSensor.WatchEventCondition { eventID = EventSauce, desiredConditions = new[] { 0, 1, 2, 5 } },
                new GameEventSensor.WatchEventCondition { eventID = EventYuanYangGuo, desiredConditions = new[] { 0, 1 } },
            };
            // the story names its sequences 24 to 27 and 35 to 37 by number; the others before them are the greeting again
            var seqs = Enumerable.Range(0, 38).Select(i => Seq(new[] { 0 }, 24)).ToArray();
            // After these overwrites, entries 0–23 and 29–33 keep the filler Seq(new[] { 0 }, 24).
            // Entries 24, 34 and 35 carry a trailing index (27, 35, 36), in the same way the
            // filler carries 24.
            seqs[24] = Seq(new[] { 1 }, 27);
            seqs[25] = Seq(new[] { 2, 5 });
            seqs[26] = Seq(new[] { 3, 6 });
            seqs[27] = Seq(new[] { 4, 7 });
            seqs[28] = Seq(new[] { 8 });
            seqs[34] = Seq(new[] { 9 }, 35);
            seqs[35] = Seq(new[] { 10 }, 36);
            seqs[36] = Seq(new[] { 11, 13 });
            seqs[37] = Seq(new[] { 12, 14 });
            // Both events are attached here. Both "day after" phases point at entry 28, and the
            // pot phase points at entry 34 with two conditions: EventSauce at state 10 and
            // EventYuanYangGuo at -1.
            pingpang.myDirector = Director("PingPangTalk", 9, new[] { sauceEvent, potEvent }, seqs,
                Phase(0, "sauce", 0, (EventSauce, -1, false)), Phase(0, "a day after the red sauce", 28, (EventSauce, 3, false)),
                Phase(0, "a day after the yellow sauce", 28, (EventSauce, 4, false)), Phase(0, "yuan-yang pot", 34, (EventSauce, 10, false), (EventYuanYangGuo, -1, false)));
            // This must run after the director exists, since GetDirectorData reads from that
            // instance.
            Set(pingpang, "myDirectorData", GetDirectorData(pingpang.myDirector));
            Set(pingpang, "eventXdayWhenRecomendedSauce", sauceDay);
            Set(pingpang, "eventXdayWhenYuanYangGuoIsShared", potDay);
            Set(pingpang, "itemRedSauce", (Item)Resources.Load("ItemPool/item_red_sauce", typeof(Item)));
            Set(pingpang, "itemYellowSauce", (Item)Resources.Load("ItemPool/item_yellow_sauce", typeof(Item)));
            Set(pingpang, "itemYuanyangguo", (Item)Resources.Load("ItemPool/item_yuanyang_pot", typeof(Item)));
            Set(pingpang, "itemBambooRice", (Item)Resources.Load("ItemPool/item_bamboo_rice", typeof(Item)));
        }

        /// <summary>
        /// Reads the non-public instance field through reflection. If the field is renamed,
        /// GetField returns null and GetValue throws NullReferenceException.
        /// </summary>
        static DirectorData GetDirectorData(ConversationDirectorV2 director) => (DirectorData)typeof(ConversationDirectorV2)
            .GetField("myDirectorData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(director);

        /// <summary>A sensor that reports when the event reaches the state.</summary>
        public static GameEventSensor Sensor(GameObject go, int eventId, int state)
        {
            // Each call adds a new GameEventSensor and gives it a one-entry watch list, e.g.
            // Sensor(go, 46, 1) watches event 46 for state 1.
            var sensor = Add<GameEventSensor>(go);
            sensor.eventWatchList = new[] { new GameEventSensor.WatchEventCondition { eventID = eventId, desiredConditions = new[] { state } } };
            return sensor;
        }

        /// <summary>The yard intro of a new game: Tuanzi wakes to the day, PingPang brings gifts and is gone, and the gate's tutorial leads home.</summary>
        static void BuildYardIntro(Transform yard)
        {
            var introEvent = Add<GameSingleEventV3>(Obj("YardIntro", yard));
            introEvent.EventID = EventYardIntro;
            var intro = Add<GEventYardTalk>(introEvent.gameObject);
            intro.myAttachedEvent = introEvent;
            // The phases tie "a new day", "PingPang" and "let's go home" to states -1, 1 and 3 and
            // to sequence entries 0, 1 and 2.
            intro.myDirector = Director("YardTalk", 6, new[] { introEvent },
                new[] { Seq(new[] { 0 }), Seq(new[] { 1, 2 }), Seq(new[] { 3, 4 }) },
                Phase(0, "a new day", 0, (EventYardIntro, -1, false)), Phase(0, "PingPang", 1, (EventYardIntro, 1, false)), Phase(0, "let's go home", 2, (EventYardIntro, 3, false)));
            // The gate must already exist in the scene under the exact name "GateToHome". Its own
            // BoxCollider2D becomes the click target for the go-home step.
            var gate = Named<SceneRelated.SceneSwitchGateBtn>("GateToHome");
            Set(intro, "gateBtn", gate);
            Set(intro, "tutorialGoHome", Set(Add<TutorialElem_SingleClick>(gate.gameObject), "worldSpaceCollider", gate.GetComponent<BoxCollider2D>()));
            // The gift array holds two items, in order: the chair first, then the bamboo rice.
            Set(intro, "itemBambooGifts", new[] { (Item)Resources.Load("ItemPool/item_wooden_chair", typeof(Item)), (Item)Resources.Load("ItemPool/item_bamboo_rice", typeof(Item)) });
            Set(intro, "transTuanziPos", Place("YardTuanziPos", yard, -4f, -1.5f));
            Set(intro, "transPingpongPos", Place("YardPingPangPos", yard, 1f, -1.5f));
            // The camera mover goes on a new object at the world origin.
            Set(intro, "myCameraMover", Add<CameraRelated.CameraMover>(Place("YardCameraTarget", yard, 0f, 0f).gameObject));
            var fog = Place("YardFog", yard, 1f, -1f);
            Add<SpriteRenderer>(fog.gameObject).sprite = Art("fog");
            Set(intro, "transFog", fog);
        }

        /// <summary>The home tutorial: the coin, deco mode, the bag and the first piece, the map, and the first day's blog entry.</summary>
        static void BuildHomeTutorial(Transform home, Transform screen)
        {
            var openingEvent = Add<GameSingleEventV3>(Obj("HomeTutorial", home));
            openingEvent.EventID = EventOpening;
            var tutorial = Add<GEventHomeTalk>(openingEvent.gameObject);
            tutorial.myAttachedEvent = openingEvent;
            // The phases tie wake-up, coin, first piece and yard to states -1, 1, 6 and 8.
            tutorial.myDirector = Director("HomeTalk", 5, new[] { openingEvent },
                new[] { Seq(new[] { 0, 1 }), Seq(new[] { 2, 3 }), Seq(new[] { 4, 5 }), Seq(new[] { 6 }) },
                Phase(0, "wake up", 0, (EventOpening, -1, false)), Phase(0, "coin collected", 1, (EventOpening, 1, false)),
                Phase(0, "the first piece is out", 2, (EventOpening, 6, false)), Phase(0, "off to the yard", 3, (EventOpening, 8, false)));
            var coins = Named<CoinRelated.CoinProductionManager>("CoinProductionManager");
            Set(tutorial, "coinManager", coins);
            // The coin spot at the origin gets a 1×1 collider, and the collect-coin step below
            // reuses that same collider.
            var coinSpot = Place("TutorialCoinSpot", home, 0f, 0f);
            Add<BoxCollider2D>(coinSpot.gameObject).size = new Vector2(1f, 1f);
            Set(tutorial, "transCoinPos", coinSpot);
            Set(tutorial, "transTuanziPos", Place("HomeTuanziPos", home, -2f, -1.5f));
            Set(tutorial, "tutorialCollectCoin", Set(Add<TutorialElem_SingleClick>(coinSpot.gameObject), "worldSpaceCollider", coinSpot.GetComponent<BoxCollider2D>()));
            // BtnMap is looked up twice, once as a RectTransform and once as a MainPanelCtrlBase.
            // BtnBag is likewise looked up as a rect, an inventory panel and a Button. Each of
            // these objects must carry all the components asked of it.
            Set(tutorial, "tutorialOpenMap", ScreenTutorial("BtnMap"));
            Set(tutorial, "panelMap", Named<MainPanelCtrlBase>("BtnMap"));
            Set(tutorial, "tutorialSelectMapNode", ScreenTutorial("MapNodeYard"));
            Set(tutorial, "mapNodeBtn", Named<MapNodeBtn>("MapNodeYard"));
            Set(tutorial, "tutorialStartDecoMode", ScreenTutorial("BtnDecoMode"));
            Set(tutorial, "tutorialOpenBackpack", ScreenTutorial("BtnBag"));
            Set(tutorial, "panelInventory", Named<MainPanelCtrl_Inventory>("BtnBag"));
            // The first-slot target is a new, empty UI object under the screen, and no position or
            // size is set for it here.
            Set(tutorial, "tutorialTakeoutFurniture", Add<TutorialElem_SingleClick>(UI("TutorialFirstSlot", screen)));
            Set(tutorial, "myCameraMover", Add<CameraRelated.CameraMover>(Place("HomeCameraTarget", home, -1f, 0f).gameObject));
            Set(tutorial, "gateBtn", Named<SceneRelated.SceneSwitchGateBtn>("GateToYard"));
            // Tiles are matched by name, and names with no matching tile are dropped, so the array
            // can hold fewer than five tiles without any error.
            string[] nearTuanzi = { "Tile_3_4", "Tile_4_3", "Tile_4_4", "Tile_5_4", "Tile_4_5" };
            Set(tutorial, "tilesNearTuanziAtTutorial", home.GetComponentsInChildren<CustomDecorationRelated.TileContainer>(true).Where(t => nearTuanzi.Contains(t.gameObject.name)).ToArray());
            Set(tutorial, "btnBag", Named<UnityEngine.UI.Button>("BtnBag"));
            Set(tutorial, "btnDeco", Named<UnityEngine.UI.Button>("BtnDecoMode"));
            Set(tutorial, "btnMap", Named<UnityEngine.UI.Button>("BtnMap"));
            Set(tutorial, "btnBook", Named<UnityEngine.UI.Button>("BtnHandbook"));
        }

        /// <summary>A tutorial step whose spotlight is on a UI element.</summary>
        static TutorialElem_SingleClick ScreenTutorial(string name)
        {
            // The tutorial step is added to the target object itself, and the target's own rect
            // becomes its spotlight area.
            var target = Named<RectTransform>(name);
            return Set(Add<TutorialElem_SingleClick>(target.gameObject), "screenSpaceRect", target);
        }

        /// <summary>
        /// Searches every loaded component of type T, inactive ones included, on each call. First
        /// returns the first name match, and throws InvalidOperationException when there is none.
        /// </summary>
        static T Named<T>(string name) where T : Component => Object.FindObjectsOfType<T>(true).First(c => c.gameObject.name == name);

        /// <summary>Anchors a UI element to its parent's corners: its offsets alone then lay it out.</summary>
        static RectTransform Stretch(GameObject go)
        {
            // Only the anchors change. The existing offsets stay and now act as margins from the
            // parent's edges.
            var rect = go.GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            return rect;
        }

        /// <summary>Tuanzi eating the beach's gift noodles at home (spot 0), while the player has them.</summary>
        public static NpcAnimPiece NoodlePiece;

        static Transform Place(string name, Transform parent, float x, float y)
        {
            // The position is set after parenting and with z = 0, so x and y are world
            // coordinates, not local ones.
            var t = Obj(name, parent).transform;
            t.position = new Vector3(x, y, 0);
            return t;
        }

        /// <summary>
        /// The tutorial spotlight over the whole screen: four dark boards (images that take touches) that the display
        /// lays around the area of interest by their offsets, and the guiding hand.
        /// </summary>
        static void BuildTutorialSpotlight(Transform screen)
        {
            // The display object is stretched to cover the whole screen.
            var display = Add<TutorialDisplayCtrl>(UI("TutorialSpotlight", screen));
            Stretch(display.gameObject);
            foreach (string board in new[] { "rectLeftBoard", "rectTopBoard", "rectRightBoard", "rectBottomBoard" })
            {
                // Substring(4) drops the "rect" prefix, so "rectLeftBoard" makes an object named
                // "LeftBoard".
                var go = UI(board.Substring(4), display.transform);
                Add<UnityEngine.UI.Image>(go);
                // Each board is stretched, and Stretch's returned RectTransform goes into the
                // display's field of the same name.
                Set(display, board, Stretch(go));
            }
            // The area of interest is not stretched and keeps the default layout of UI.
            Set(display, "rectAreaOfInterest", UI("AreaOfInterest", display.transform).GetComponent<RectTransform>());
            var hand = UI("Hand", display.transform);
            // The hand's animator has a single state, "DecoGuide".
            Add<Animator>(hand).controller = new AnimatorController().On("DecoGuide", 1f);
            Set(display, "handAnimCtrl", hand.GetComponent<Animator>());
            // A new TutorialManager is created, and this display becomes its myDisplayCtrl.
            Set(Add<TutorialManager>(Obj("TutorialManager")), "myDisplayCtrl", display);
        }
    }
}
