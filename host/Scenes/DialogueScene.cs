/*
 * Builds the main game's talk and NPC layer: the dialogue managers and choice box, seven NPCs with
 * Spine animation pieces, the static spots they can stand on, the anim pieces that tie NPCs to
 * spot indexes, a daily schedule, and two conversation directors. Spots are referred to only by
 * their position in the spots array, so the pieces, the deco piece and the noodle piece all depend
 * on that order. It loads items from ItemPool/ and uses GameAssets.Bubble and GameAssets.Fog, so
 * GameAssets.Register must run first. It hands StoryScene its noodle piece and the Jumbo director.
 */
using System.Linq;
using DlgRelated;
using GameEventRelated;
using InventoryRelated;
using NPCScheduleRelated;
using SpineAnimRelated;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;
using Direc = DlgRelated.NpcAnimPiece.DirecNode.DirecMode;

namespace Host.Scenes
{
    /// <summary>
    /// The main game's NPCs and talks: the NPCs with their Spine animations, where they may stand (static spots) and what
    /// they may do there (anim pieces), their schedule, the dialogue text, bubbles and choices, and the talks' directors.
    /// The lines are in src/Assets/Resources/XMLdata/DialogData_CN.xml.
    /// </summary>
    public static class DialogueScene
    {
        /// <summary>
        /// NPC ids shared by the Npc controllers, the anim nodes, the schedules and the directors;
        /// changing one means changing it everywhere it is passed.
        /// </summary>
        public const int Tuanzi = 1, Jumbo = 2, Tiny = 3, PingPang = 4, Lulu = 6, Baobao = 7, Drone = 8;
        /// <summary>The NPCs' animations: global anim id and Spine animation name.</summary>
        public static readonly (int id, string name)[] TuanziAnims = { (0, "wake_up"), (1, "stand"), (2, "sit"), (3, "eat"), (4, "eat_noodles") }, StandOnly = { (1, "stand") };
        /// <summary>
        /// EventTeaWithTuanzi is both the tea event's EventID and the event the phase conditions
        /// test. FoodItemId matches the id GameAssets gives item_bamboo_rice.
        /// </summary>
        public const int EventTeaWithTuanzi = 50, FoodItemId = 4;

        /// <summary>
        /// subscenes must hold at least four entries, since subscenes[3] is read; by the spot
        /// names, index 0 is home, 1 the yard, 2 the shop and 3 the beach. Bubbles go under world
        /// and the choice box under screen.
        /// </summary>
        public static void Build(Transform[] subscenes, Transform world, Transform screen)
        {
            Add<LocalizationManager>(Obj("LocalizationManager"));
            Add<DlgXMLDataManager>(Obj("DlgXMLDataManager"));
            var dlg = Add<DlgManagerV3>(Obj("DlgManagerV3"));
            // The bubble manager is assigned through a public field before its sample is set,
            // because the Set call reaches it through dlg.
            dlg.bubbleDlgManager = Add<BubbleDlgManager>(Obj("BubbleDlgManager", world));
            Set(dlg.bubbleDlgManager, "bubbleDlgSample", GameAssets.Bubble);
            Set(dlg, "myChoiceBoxCtrl", ChoiceBox(screen));

            var npcs = Obj("NPCs").transform;
            var npcList = Add<NPCListManager>(Obj("NPCListManager"));
            // Each NPC gets only the animations listed for it. Any global anim id that a piece or
            // the food table uses must appear in that NPC's list here.
            npcList.myNpcCtrls = new[] { Npc("Tuanzi", Tuanzi, npcs, TuanziAnims), Npc("Jumbo", Jumbo, npcs, StandOnly), Npc("Tiny", Tiny, npcs, StandOnly),
                Npc("PingPang", PingPang, npcs, new[] { (1, "stand"), (3, "wave") }), Npc("Lulu", Lulu, npcs, StandOnly), Npc("Baobao", Baobao, npcs, StandOnly), Npc("Drone", Drone, npcs, StandOnly) };
            Set(npcList, "sampleNpcFog", GameAssets.Fog);
            Set(npcList, "transFogHolder", Obj("NpcFogHolder").transform);

            // where they may stand: static spots, numbered by their order here
            var spots = new[]
            {
                Spot("TuanziSpotHome", subscenes[0], -1.5f, -1f), Spot("TuanziSpotYard", subscenes[1], -4f, -1.5f),
                Spot("TuanziSpotShop", subscenes[2], -0.5f, -1.5f), Spot("TuanziSpotBeach", subscenes[3], -4f, -1.5f),
                Spot("TuanziDecoSpotHome", subscenes[0], -3f, 0.5f, always: true), Spot("TuanziDecoSpotYard", subscenes[1], -6f, 0.5f, always: true),
                Spot("JumboSpotShop", subscenes[2], 1f, -1.5f), Spot("JumboSpotBeach", subscenes[3], 4f, -1.5f),
                Spot("LuluSpotYard", subscenes[1], -1f, -1.5f), Spot("TinySpotShop", subscenes[2], 2f, -1.5f),
                Spot("BaobaoSpotYard", subscenes[1], 0.3f, -1.5f), Spot("BaobaoSpotBeach", subscenes[3], 6f, -1.5f), Spot("DroneSpotBeach", subscenes[3], -7f, -1.5f),
                Spot("PingPangSpotHome", subscenes[0], 0.8f, 0.3f),
            };
            var food = (Item)Resources.Load("ItemPool/item_bamboo_rice", typeof(Item));
            var assigner = Add<NpcAnimAssigner>(Obj("NpcAnimAssigner"));
            // Piece spot arguments are indexes into this array. For example, TuanziStand's 1, 2, 3
            // are TuanziSpotYard, TuanziSpotShop and TuanziSpotBeach; TuanziEat's 0 is
            // TuanziSpotHome; PingPangStand's 13 is the last entry. Inserting a spot shifts every
            // later index.
            Set(assigner, "totalStaticAnimSpots", spots);
            // TuanziEat plays global anim 3 (eat) only at spot 0 and only when the player owns the
            // bamboo rice item. Every other piece plays stand (1) with no required item.
            Set(assigner, "totalNpcAnimNodes", new[]
            {
                new NpcAnimAssigner.NpcAnimNode { myNpcId = Tuanzi, myAnimPieces = new[] { Piece("TuanziStand", 1, null, 1, 2, 3), Piece("TuanziEat", 3, food, 0) } },
                new NpcAnimAssigner.NpcAnimNode { myNpcId = Jumbo, myAnimPieces = new[] { Piece("JumboStand", 1, null, 6, 7) } },
                new NpcAnimAssigner.NpcAnimNode { myNpcId = Tiny, myAnimPieces = new[] { Piece("TinyStand", 1, null, 9) } },
                new NpcAnimAssigner.NpcAnimNode { myNpcId = Lulu, myAnimPieces = new[] { Piece("LuluStand", 1, null, 8) } },
                new NpcAnimAssigner.NpcAnimNode { myNpcId = Baobao, myAnimPieces = new[] { Piece("BaobaoStand", 1, null, 10, 11) } },
                new NpcAnimAssigner.NpcAnimNode { myNpcId = Drone, myAnimPieces = new[] { Piece("DroneRest", 1, null, 12) } },
                new NpcAnimAssigner.NpcAnimNode { myNpcId = PingPang, myAnimPieces = new[] { Piece("PingPangStand", 1, null, 13) } },
            });
            // The deco-mode piece uses spots 4 and 5, which are the two spots built with always:
            // true.
            Set(assigner, "tuanziAnimForDeco", Piece("TuanziDeco", 1, null, 4, 5));
            var noodles = (Item)Resources.Load("ItemPool/item_seafood_noodles", typeof(Item));
            // A piece for global anim 4 (eat_noodles) at spot 0 that needs the noodles item. It is
            // stored on StoryScene rather than in the assigner's nodes.
            StoryScene.NoodlePiece = Piece("TuanziEatGiftNoodle", 4, noodles, 0);

            var manager = Add<NpcGlobalManagerV2>(Obj("NpcGlobalManagerV2"));
            var schedule = ScriptableObject.CreateInstance<NpcGlobalSchedule>();
            // Jumbo and Tiny wait outside the shop, Lulu (who asks the player to watch an ad) is in the yard, the drone on
            // the beach and PingPang at home all day; Baobao walks in the yard in the morning and on the beach in the afternoon and evening
            schedule.NpcSchedules = new[] { Schedule(Jumbo, (0, 23, 2)), Schedule(Tiny, (0, 23, 2)), Schedule(Lulu, (0, 23, 1)), Schedule(Baobao, (0, 11, 1), (12, 23, 3)), Schedule(Drone, (0, 23, 3)), Schedule(PingPang, (0, 23, 0)) };
            Set(manager, "npcGlobalSchedule", schedule);
            // Minute values are passed unchanged to the manager's refresh field.
            Set(manager, "timeToRefreshNpcAnimInMinute", new[] { 0, 6, 12, 18 });
            var foodTable = ScriptableObject.CreateInstance<NpcAnimToRemovItemTable>();
            // Maps the eat animations to the items they consume. Anim 3 removes the bamboo rice
            // and anim 4 removes the noodles, matching the ids in TuanziAnims.
            Set(foodTable, "myNodes", new[]
            {
                new NpcAnimToRemovItemTable.AnimToItemNode { globalAnimId = 3, itemsToRemove = new[] { food } },
                new NpcAnimToRemovItemTable.AnimToItemNode { globalAnimId = 4, itemsToRemove = new[] { noodles } },
            });
            Set(manager, "animToRemoveItemTable", foodTable);

            // the talks: Tuanzi's tea once the opening is done (a choice; the yes sets event 50, after which a higher-priority talk takes over) and Jumbo's chat
            var tea = Add<GameSingleEventV3>(Obj("EventTeaWithTuanzi"));
            tea.EventID = EventTeaWithTuanzi;
            // Sequence ids are positions in the seqs array. Seq 0 says sentence 0 and leads to seq
            // 1 or seq 2; seq 1 and seq 2 each say two sentences and have no next ids. Phase 1
            // starts at seq 3 and outranks phase 0 once the tea event is at state 1.
            Director("TuanziTalk", 1, new[] { tea },
                new[] { Seq(new[] { 0 }, 1, 2), Seq(new[] { 1, 3 }), Seq(new[] { 2, 4 }), Seq(new[] { 5, 6 }) },
                Phase(0, "first tea", 0, (StoryScene.EventOpening, 10, false)), Phase(1, "after tea", 3, (StoryScene.EventOpening, 10, false), (EventTeaWithTuanzi, 1, false)));
            // Enumerable.Range(0, 16) makes 16 copies (indexes 0 to 15), so the Concat lands at
            // indexes 16, 17 and 18. Seq 16 says sentence 2 and leads to seq 18. The finished
            // director is passed straight to StoryScene.BuildSideStories.
            StoryScene.BuildSideStories(subscenes, Director("JumboTalk", 2, new GameSingleEventV3[0],
                // the GooGoo story names its sequences 16 to 18 by number; 1 to 15 are the chat again
                Enumerable.Range(0, 16).Select(i => Seq(new[] { 0, 1 })).Concat(new[] { Seq(new[] { 2 }, 18), Seq(new[] { 3, 5 }), Seq(new[] { 4, 6 }) }).ToArray(),
                Phase(0, "chat once Tuanzi has had tea with the player", 0, (EventTeaWithTuanzi, 1, false)), Phase(1, "GooGoo: Jumbo and Tiny at the shop", 16, (StoryScene.EventGooGoo, 0, false))));
        }

        /// <summary>
        /// Wraps the sequences and phases in a fresh DirectorData asset named after the director
        /// (e.g. "TuanziTalkData") and attaches the given events to the new component.
        /// </summary>
        public static ConversationDirectorV2 Director(string name, int id, GameSingleEventV3[] events, TalkSeq[] seqs, params TalkPhase[] phases)
        {
            var data = ScriptableObject.CreateInstance<DirectorData>();
            data.name = name + "Data";
            data.DirectorId = id;
            data.ListOfSeqs = seqs;
            data.ListOfPhases = phases;
            var director = Add<ConversationDirectorV2>(Obj(name));
            Set(director, "myDirectorData", data);
            Set(director, "myAttachedEvents", events);
            return director;
        }

        /// <summary>
        /// Sentence ids, and the indexes of the sequences that may follow in the director's array.
        /// With no next ids, NextSeqIds is an empty array.
        /// </summary>
        public static TalkSeq Seq(int[] sentences, params int[] next) => new TalkSeq { SenIds = sentences, NextSeqIds = next };

        /// <summary>A talk phase: its priority, start sequence and event conditions (event, state, whether the state must differ).</summary>
        public static TalkPhase Phase(int priority, string description, int startSeq, params (int id, int state, bool unequal)[] events) => new TalkPhase
        {
            PriorityLevel = priority,
            StartSeqIds = new[] { startSeq },
            Description = description,
            Condition = new PhaseCondition
            {
                myEventConditions = events.Select(e => Condition(e.id, e.state, e.unequal)).ToArray(),
                myNpcAnimCondition = new PhaseCondition.NpcAnimCondition { AnimGlobalIds = new int[0] },
            },
        };

        /// <summary>An event condition as the inspector's data makes it: without its constructor (which wants an event component).</summary>
        public static EventCondition Condition(int eventId, int state, bool unequal = false)
        {
            // GetUninitializedObject skips the constructor and every field initializer, so any
            // field not assigned below keeps its default (null, 0 or false).
            var c = (EventCondition)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(EventCondition));
            c.EventID = eventId;
            c.DesiredStatus = state;
            c.useInequal = unequal;
            return c;
        }

        /// <summary>The reply choices: a button per choice (its click picks it), faded in and out by its animator.</summary>
        static ChoiceBoxCtrl ChoiceBox(Transform screen)
        {
            // Starts inactive; it is shown and hidden through its MainPanelAnimCtrl, which uses
            // TitleScene's panel animator.
            var go = UI("ChoiceBox", screen, active: false);
            var anim = Add<UIRelated.MainPanelAnimCtrl>(go);
            Set(anim, "myAnimCtrl", TitleScene.PanelAnimator(go));
            var ctrl = Add<ChoiceBoxCtrl>(go);
            // Three choice buttons; the choice box cannot show more options than this array holds.
            var boxes = new GameObject[3];
            for (int i = 0; i < boxes.Length; i++)
            {
                // Copies the loop variable so each click handler keeps its own index. Capturing i
                // directly would make every button report 3, the loop's final value.
                int index = i;
                boxes[i] = Btn("BtnChoice" + (i + 1), go.transform, "", () => ctrl.OnOneChoiceSelected(index)).gameObject;
            }
            Set(ctrl, "choiceBoxList", boxes);
            Set(ctrl, "myAnimCtrl", anim);
            Set(ctrl, "myRectTransToRefresh", go.GetComponent<RectTransform>());
            return ctrl;
        }

        /// <summary>An NPC a tap reaches (tag "NPCApproachable"): its Spine animations, each with the tap box it uses.</summary>
        static NPCDlgCtrlV4 Npc(string name, int id, Transform parent, (int id, string name)[] anims)
        {
            // The NPC root is tagged and layered so taps reach it; the same bubble anchor, 1.4
            // units up, serves as both the main and non-main anchor.
            var go = Obj(name, parent);
            go.tag = "NPCApproachable";
            go.layer = MainGameScene.InteractableLayer;
            var npc = Add<NPCDlgCtrlV4>(go);
            npc.NameInEditor = name;
            npc.NpcId = id;
            npc.transAnchorNonMain = Obj("BubbleAnchor", go.transform).transform;
            npc.transAnchorNonMain.localPosition = new Vector3(0, 1.4f, 0);
            npc.transAnchorMain = npc.transAnchorNonMain;
            Add<UnityEngine.Rendering.SortingGroup>(go);
            var ctrl = Add<SpineAnimCtrl_NPC_Single>(go);
            Set(ctrl, "myCollider", Add<BoxCollider2D>(go));
            Set(ctrl, "animPieces", anims.Select(a =>
            {
                var animGo = Obj("Anim_" + a.name, go.transform);
                var skeleton = Add<Spine.Unity.SkeletonAnimation>(animGo);
                // Records a 2-second length for this animation name on the skeleton.
                skeleton.animationLengths[a.name] = 2f;
                var list = Add<SpineAnimCtrl_List>(animGo);
                // The skin is the NPC's name in lower case, e.g. "Tuanzi" gives "tuanzi".
                Set(list, "localAnimNodes", new[] { new SpineAnimCtrl_List.LocalSpineAnimNode { animName = a.name, skinName = name.ToLowerInvariant() } });
                var box = Add<BoxCollider2D>(animGo);
                box.size = new Vector2(0.8f, 1.2f);
                // With height 1.2 and offset 0.6, the tap box spans from the NPC's feet (y 0) up
                // to y 1.2.
                box.offset = new Vector2(0, 0.6f);
                // localAnimId is 0 because each list holds exactly one animation node.
                return new SpineNpcAnimPiece { globalAnimId = a.id, animCtrl = list, localAnimId = 0, localBoxCollider = box, Description = a.name };
            }).ToArray());
            Set(npc, "myAnimCtrl", ctrl);
            return npc;
        }

        static NpcStaticAnimSpot Spot(string name, Transform subscene, float x, float y, bool always = false)
        {
            var go = Obj(name, subscene);
            go.transform.position = new Vector3(x, y, 0);
            var spot = Add<NpcStaticAnimSpot>(go);
            // Every spot gets the same sorting order, 500.
            Set(spot, "animSortingOrder", 500);
            Set(spot, "isAlwaysAvailable", always);
            return spot;
        }

        /// <summary>An animation an NPC may play on the given static spots, facing either way; with an item it needs the player to own it.</summary>
        static NpcAnimPiece Piece(string name, int anim, Item needs, params int[] spots)
        {
            // Creates a new asset on every call, so the same name can exist twice (as with
            // TuanziEat and TuanziEatGiftNoodle, which are built separately).
            var piece = ScriptableObject.CreateInstance<NpcAnimPiece>();
            piece.name = name;
            // Both facings play the same animation; only the right-facing node sets
            // isNegativeSign.
            piece.direcNodes = new[]
            {
                new NpcAnimPiece.DirecNode { facingDirec = Direc.LeftOutside, animId = anim, isNegativeSign = false },
                new NpcAnimPiece.DirecNode { facingDirec = Direc.RightOutside, animId = anim, isNegativeSign = true },
            };
            piece.supportableSpots = spots.Select(s => new NpcAnimSpot { mySpotType = NpcAnimSpot.SpotType.Static, staticSpotGlobalId = s, usableDirecs = new[] { Direc.LeftOutside, Direc.RightOutside } }).ToArray();
            // A null item gives an empty requirement array, never a null one.
            piece.myCondition = new NpcAnimPiece.AnimPieceCondition { requiredItems = needs == null ? new Item[0] : new[] { needs } };
            piece.fieldTileSize = Vector2Int.one;
            return piece;
        }

        /// <summary>
        /// Hours are inclusive at both ends. For example, Baobao's (0, 11, 1) and (12, 23, 3) place
        /// him in subscene 1 for hours 0–11 and subscene 3 for hours 12–23.
        /// </summary>
        static SingleNpcGlobalSchedule Schedule(int npc, params (int from, int to, int subscene)[] frames) => new SingleNpcGlobalSchedule
        {
            NpcId = npc,
            timeFrames = frames.Select(f => new SingleTimeFrameSchedule { StartEndHourInclusive = new Vector2Int(f.from, f.to), SubsceneId = f.subscene }).ToArray(),
        };
    }
}
