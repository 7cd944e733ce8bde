using System.Collections.Generic;
using UnityEngine;
using System;

using NPCScheduleRelated;

namespace DlgRelated_ElderVersion
{
    /// <summary>
    /// Owns one state card per NPC (NPC 1 gets one per subscene). Assignments are refreshed on
    /// scene switches when the timer table says so. Spot managers fill the cards back in.
    /// </summary>
    public class NPCGlobalManager : MonoBehaviour
    {
        // === global schedule table (an asset, actually) ===
        [SerializeField] private NpcGlobalSchedule npcGlobalSchedule;

        // === table of time to refresh  ===
        [SerializeField] private int[] timeToRefreshNpcAnimInMinute;    // @ccw: key point, re-assigm npcs

        // === assigned npc to each spot of each manager ===
        [SerializeField] private NpcSpotManager[] npcSpotManagerList;   // no longer assign these NPCs in the Inspector, complete the assignment at run time

        // === the collection of Npc-State-Card ===    // 主要数据存储
        // NpcStateCard contains: npc-id, subscene-index, spot-id
        private List<NpcStateCard> npcStateCardList = new List<NpcStateCard>();

        // === test tools ===
        [SerializeField] private bool TEST_ForceRefreshPerSwitch;


        // === only allow modification/write by this script ===
        public static NPCGlobalManager Instance { get; private set; }





        // === met in Monobehavior ===
        void Awake()
        {
            // establish the singleton, note: this singleton may be useless and over-designed
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                // Destroy is deferred to the end of the frame, so the rest of Awake still runs on
                // a duplicate.
                Destroy(gameObject);
            }

            // make sure the list of npc-state-card are initialized
            InitializeStateCards();
        }


        // this will be invoked after the "MainManager" finish its awake()
        void Start()
        {
            // subscribe to the scene-switch sensor's event
            // this will not cover where we are in deco mode
            if (SceneSwitchSensor.Instance != null)
            {
                // A direct call follows below, so the first placement happens even without a
                // switch event.
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler += OnSwitchingFullyMasked;
            }

            // be like a switch event, only when the first time since player entering the game
            OnSwitchingFullyMasked(null, EventArgs.Empty);
        }

        void OnDestroy()
        {
            // un-subscribe the event
            if(SceneSwitchSensor.Instance != null)
            {
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler -= OnSwitchingFullyMasked;
            }

        }



        /// <summary>
        /// Once this becomes true it is cached and never queried again or reset to false.
        /// </summary>
        bool openingTutorialIsDone = false;
        void OnSwitchingFullyMasked(object sender, EventArgs e)
        {
            // the npc anim will not be refreshed during the opening tutorial
            if(!openingTutorialIsDone)
            {
                openingTutorialIsDone = GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone();
            }

            if (openingTutorialIsDone)
            {
                // update npc states anytime player switches the scene
                Debug.Log("global-manager checking to refresh npc states");
                DetermineToRefreshNpcAnimState();

                // make the correct npc-anim show up at the correct place in the current scene
                ActivateNpcOnlyAtCurrentSubscene();
            }


        }

        /// <summary>
        /// Only leaving deco mode does anything. The refresh is still gated by the timer check, not
        /// forced.
        /// </summary>
        public void SetupForDecoMode(bool is_deco_mode_on)
        {
            if(!is_deco_mode_on)
            {
                DetermineToRefreshNpcAnimState();
                ActivateNpcOnlyAtCurrentSubscene();
            }
        }





        // ** this is called by MainManager at the start of program **
        // note: a "NpcSpotManager" must have been associated with the current scene on this "MainManager" gameObject
        public void ActivateNpcOnlyAtCurrentSubscene()
        {
            int current_subscene_id = MainManager.Instance.CurActiveSubsceneId;
            NpcSpotManager cur_spot_manager = FindSpotManager(current_subscene_id);
            // FindSpotManager already logged the miss. Nothing is placed for an unknown subscene.
            if (cur_spot_manager == null) return;


            // for "each npc" in the state-card-list, find those "npcs" who are signed up at the current scene
            foreach (NpcStateCard each_card in npcStateCardList)
            {
                // only those are signed at the current scene, CAN NOT be (id=-1)
                if (each_card.SubsceneId == current_subscene_id)
                {
                    if (each_card.GlobalAnimId != -1)
                    {
                        // look up the spot this npc is signed up at, in the current scene
                        cur_spot_manager.GetSpotPos(each_card.SpotId);
                    }
                }
            }
        }



        /// <summary>
        /// Returns Vector3.zero when no manager matches, which looks the same as a real spot at the
        /// origin.
        /// </summary>
        public Vector3 GetSpotPos(int subscene_id, int spot_id)        // called by "spot manager", when "npc-anim-ctrl" changes position
        {
            // NpcAnimCtrl use this to move itself in a scene after the anim has been changed.

            NpcSpotManager reference_manager = FindSpotManager(subscene_id);
            if(reference_manager == null) return Vector3.zero;


            // return the position of a given spot
            return reference_manager.GetSpotPos(spot_id);
        }






        /// <summary>
        /// Linear scan where the first match wins. If two managers share a MySubsceneId, the later
        /// one is never found. A null entry in the array throws.
        /// </summary>
        private NpcSpotManager FindSpotManager(int subscene_id)                 // the "AnimCtrlManager" in each scene-switchable subscene
        {
            // for each manager, check if the subscene id matches

            foreach (NpcSpotManager each_manager in npcSpotManagerList)
            {
                if (each_manager.MySubsceneId == subscene_id)
                {
                    return each_manager;
                }
            }

            Debug.LogError("cannot find spot-manager for scene-" + subscene_id);
            return null;
        }



        /// <summary>
        /// Every card with NpcId 1 is skipped, not just the first one. There is one such card per
        /// subscene, set up in InitializeStateCards.
        /// </summary>
        private void ResetAllNpcStateCard()     // called when a certain time has passed
        {
            // (npc-state-card[0] is (free-roaming-player), don't bother with it

            foreach (NpcStateCard each_card in npcStateCardList)
            {
                if (each_card.NpcId != 1)
                {
                    each_card.SpotId = -1;
                    each_card.GlobalAnimId = -1;
                    each_card.SubsceneId = -1;
                }
            }
        }




        /// <summary>
        /// Skips the timer check entirely, then places NPCs in the current subscene.
        /// </summary>
        public void ForceToRefreshNpcAnimState()
        {
            DetermineToRefreshNpcAnimState(true);
            ActivateNpcOnlyAtCurrentSubscene();
        }


        void DetermineToRefreshNpcAnimState(bool force_to_refresh = false)
        {
            // determine whether we are going to refresh the npc anim state in the current moment
            bool should_refresh_states = CheckIfNeededToRefreshNpcAnimState() || force_to_refresh;
            if (!should_refresh_states) { return; }
            Debug.Log("decided to refreshing npc states");


            // Clearing has to come before reassignment. Any card that no spot manager rewrites
            // this round then stays inactive (-1) instead of keeping its old spot.
            ResetAllNpcStateCard();


            // for every "spot-manager" on every scene
            foreach (var each_manager in npcSpotManagerList)
            {
                each_manager.AssignNpcToSpots();
            }


            // update data persistence
            GameTimer.Instance.UpdateLastActionTimeAndSaveIt(TimeActionIdx.LastNpcAnimUpdateTime);
        }

        bool CheckIfNeededToRefreshNpcAnimState()
        {
            // grab per-switch result
            if (TEST_ForceRefreshPerSwitch) { return true; }


            // by table-query 
            return GameTimer.Instance.CheckIfNeedToRefresh(
                TimeActionIdx.LastNpcAnimUpdateTime,
                timeToRefreshNpcAnimInMinute, true);

        }



        public void UpdateOneNpcState(int npc_id, int subscene_id, int spot_id, int global_anim_id, 
                            bool need_negative_sign, float anim_bias_z, int anim_sorting_order, bool is_twin_npc = false)
        {
            // For NPCs other than 1, the lookup ignores subscene_id, and the id is then written
            // into the card. Each such NPC is therefore in at most one subscene at a time. NPC 1
            // is matched by subscene.
            NpcStateCard reference_card = FindStateCard(npc_id, subscene_id);

            if (reference_card == null) return;

            // modify this card
            reference_card.SpotId = spot_id;
            reference_card.GlobalAnimId = global_anim_id;
            reference_card.SubsceneId = subscene_id;

            // also signal other info
            reference_card.NeedNegativeSign = need_negative_sign;
            reference_card.AnimBiasZ = anim_bias_z;
            reference_card.AnimSortingOrder = anim_sorting_order;
            reference_card.IsTwinNpc = is_twin_npc;
            // @CCW: "NeedNegativeSign" will get an anim, that's flip in x dir
        }




        public void RemoveOneNpcFromActiveList(int npc_id)
        {

            // #1. check if this npc really has an anim at somewhere right now (id=-1)
            NpcStateCard reference_card = FindStateCard(npc_id, -1);

            if (reference_card == null) return;


            // #2. if yes, remove this npc's anim
            reference_card.SpotId = -1;
            reference_card.GlobalAnimId = -1;
            reference_card.SubsceneId = -1;
        }

        
        
        
        /// <summary>
        /// Returns -1 both when the card is missing and when the NPC has no anim. For NPC 1 the
        /// subscene must be given.
        /// </summary>
        public int InquireNpcCurAnimId(int npc_id, int subscene_id = -1)
        {
            // #1. check if the given npc is "truly" in the list 

            NpcStateCard reference_card = FindStateCard(npc_id, subscene_id);

            if (reference_card == null) return -1;


            // #2. return this npc's current anim id (-1: no anim, no active at all)
            return reference_card.GlobalAnimId;
        }


        public bool CheckIfNpcIsActive(int npc_id, int subscene_id = -1)
        {
            return InquireNpcCurAnimId(npc_id, subscene_id) != -1;
        }



        /// <summary>
        /// List.Find returns the first match or null. A miss is logged, not thrown.
        /// </summary>
        private NpcStateCard FindStateCard(int npc_id, int subscene_id = -1)
        {
            // return "null" if there is no state card existed

            NpcStateCard reference_card = npc_id != 1 ? npcStateCardList.Find(x => x.NpcId == npc_id)
                        : npcStateCardList.Find(x => (x.NpcId == npc_id) && (x.SubsceneId == subscene_id));

            if (reference_card == null)
            {
                Debug.LogError("can't find npc(" + npc_id + "), scene(" + subscene_id + ") in state card list");
            }


            return reference_card;
        }




        public int FindWhereTheNpcIsForNow(int npc_id)
        {
            return npcGlobalSchedule.FindWhereTheNpcIsForNow(npc_id);
        }



        public List<int> GetAllAvailableNpcsForTheSpecifiedSubscene(int subscene_id)
        {
            // given a subscene-id (e.g. 1: home)
            // find all of those npcs who are available in this given scene at the current moment (by usually querying the npc-global-schedule)

            return npcGlobalSchedule.GetAllAvailableNpcsForTheSpecifiedSubscene(subscene_id);
        }









        /// <summary>
        /// Must be at least TotalSubsceneCount, or the first loop below indexes past the array.
        /// </summary>
        public const int TotalNpcStateCardCount = 14;    // @ccw: this is written by hand, unfortunately, since the initialization is "made-to-execute-before-anything-else-could-be-done"
        private void InitializeStateCards()
        {
            int total_subscene_count = MainManager.Instance.TotalSubsceneCount;

            // Every card starts with GlobalAnimId 0 (the constructor default), not -1. Each NPC
            // therefore reads as active until a reset or load overwrites it.
            NpcStateCard[] loaded_cards = new NpcStateCard[TotalNpcStateCardCount];

            // all default to be idx=0, it's fine

            // manually assign
            for (int i = 0; i < total_subscene_count; i++)
            {
                loaded_cards[i] = new NpcStateCard(1, i, -1);
            }

            // For example, with 4 subscenes: cards 0–3 are NPC 1 at subscenes 0–3, and cards 4–13
            // are NPCs 2–11 with no subscene.
            for (int i = total_subscene_count; i < TotalNpcStateCardCount; i++)
            {
                loaded_cards[i] = new NpcStateCard(i - 2, -1, -1);
            }


            LoadNpcStateCardsFromList(loaded_cards);
        }


        /// <summary>
        /// Replaces the whole list with copies, so the caller's array is never shared. A null entry
        /// throws in the copy constructor.
        /// </summary>
        public void LoadNpcStateCardsFromList(NpcStateCard[] saved_cards)
        {
            npcStateCardList.Clear();

            for (int i = 0; i < saved_cards.Length; i++)
            {
                npcStateCardList.Add(new NpcStateCard(saved_cards[i]));  // use copy constructor
            }
            
        }


        /// <summary>
        /// Returns copies, so saved data does not change when the live cards change later.
        /// </summary>
        public NpcStateCard[] ExportNpcStateCards()
        {
            NpcStateCard[] exported_cards = new NpcStateCard[npcStateCardList.Count];

            for (int i = 0; i < exported_cards.Length; i++)
            {
                exported_cards[i] = new NpcStateCard(npcStateCardList[i]);  // use copy constructor
            }

            return exported_cards;
        }

        

    }// end of class









    /// <summary>
    /// -1 in SpotId, SubsceneId or GlobalAnimId means unassigned.
    /// </summary>
    [Serializable]
    public class NpcStateCard
    {
        // when stored inside a list, value changes is directly done, don't have to use "find".


        // == member data ==
        public int NpcId;        // corresponds to the one from NpcGlobalSchedule
        public int SubsceneId;   // subscene.. roughly have to match with scene index
        public int SpotId;       // corresponds to the index in "NpcSpotManager" (from the same subscene)
        public int GlobalAnimId;          // the global anim id

        public bool NeedNegativeSign;
        public float AnimBiasZ;
        public int AnimSortingOrder;
        public bool IsTwinNpc;




        // == ctor ==
        public NpcStateCard(int npc_id, int subscene_id, int spot_id = -1, int anim_id = 0)  // default ctor, usually used while initializing
        {
            NpcId = npc_id;
            SubsceneId = subscene_id;
            SpotId = spot_id;
            GlobalAnimId = anim_id;

            NeedNegativeSign = false;
            AnimBiasZ = 0;
            AnimSortingOrder = 115;
            IsTwinNpc = false;
        }

        public NpcStateCard(NpcStateCard ref_card)  // copy ctor
        {
            NpcId = ref_card.NpcId;
            SubsceneId = ref_card.SubsceneId;
            SpotId = ref_card.SpotId;
            GlobalAnimId = ref_card.GlobalAnimId;

            NeedNegativeSign = ref_card.NeedNegativeSign;
            AnimBiasZ = ref_card.AnimBiasZ;
            AnimSortingOrder = ref_card.AnimSortingOrder;
            IsTwinNpc = ref_card.IsTwinNpc;
        }


    }// end of class




} // end of namespace
