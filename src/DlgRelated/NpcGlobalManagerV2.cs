/*
 * Keeps one state card per NPC (one per subscene for Tuanzi) recording where each NPC stands and
 * which animation it plays, and turns those cards into visible NPCs each time a scene switch is
 * fully masked. On a switch, the cards are refreshed through NpcAnimAssigner when the refresh
 * timer has run out or a refresh is forced, and then only the current subscene's NPCs are
 * activated through NPCListManager. Playing certain Tuanzi animations removes food items from the
 * player's inventory, at most once per item per refresh period. Deco mode suspends this flow and
 * shows only Tuanzi. The cards and the consumed-item list are exported and loaded as save data.
 */
using System.Collections.Generic;
using UnityEngine;
using InventoryRelated;

namespace DlgRelated
{
    public class NpcGlobalManagerV2 : MonoBehaviour
    {
        /// <summary>
        /// Singleton setup, followed by filling the default cards so that they exist before Start
        /// asks GameManagerBtwScenes to load the saved NPC state.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            //"global-id - subscene-id" table
            InitializeStateCards();
        }
        private void Start()
        {
            // The handler is subscribed before the first manual run, so later switches follow the
            // same path.
            if (SceneSwitchSensor.Instance != null)
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler += OnSwitchingFullyMasked;

            GameManagerBtwScenes.Instance.LoadNpcStateData();
            // Runs the switch handler once by hand so that the starting subscene is populated
            // without waiting for a scene switch.
            OnSwitchingFullyMasked(null, System.EventArgs.Empty);
        }
        private void OnDestroy()
        {
            if (SceneSwitchSensor.Instance)
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler -= OnSwitchingFullyMasked;
        }

        //window switch event--------
        private void OnSwitchingFullyMasked(object sender, System.EventArgs e)
        {
            // Until the opening tutorial is done, no NPC is refreshed or activated.
            if (!GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone())
                return;

            bool has_xday_blog = BlogRelated.BlogActivationManager.Instance.NeedToActivateXdayBlogAtNextCheck;
            Debug.Log("global-manager checking to refresh npc states. has-xday?" + has_xday_blog + ", force-refresh?" + _needForceRefresh);
            // While an xday blog is pending, this refresh leaves out item-consuming animations.
            DetermineToRefreshNpcAnimState(_needForceRefresh, !has_xday_blog);

            // Set after the refresh call because that call clears the flag. Setting it here forces
            // the next switch to do a full refresh that includes item-consuming animations.
            if (has_xday_blog)
                _needForceRefresh = true;

            ActivateNpcOnlyAtCurrentSubscene();
        }

        public void SetupForDecoMode(bool is_deco_mode_on)
        {
            if (is_deco_mode_on)
            {
                // The current subscene is read at the moment deco mode is entered, so only that
                // subscene's Tuanzi is switched to its deco animation.
                int cur_subscene = MainManager.Instance.CurActiveSubsceneId;
                NpcAnimAssigner.Instance.ChangeTuanziAnimForDecoMode(cur_subscene);
                ActivateOnlyTuanziAtGivenSubscene(cur_subscene);
            }
            else
            {
                // Leaving deco mode replays the normal switch path, which restores every NPC of
                // the current subscene.
                OnSwitchingFullyMasked(null, System.EventArgs.Empty);
            }
        }

        //setting up npc at current scene---------
        //(1) determine to refresh npc state
        private void DetermineToRefreshNpcAnimState(bool force_to_refresh = false, bool include_item_consuming_anim = true)
        {
            // Exits unless the timer has expired, the test flag is set, or the caller forces a
            // refresh.
            if (!CheckIfNeededToRefreshNpcAnimState() && !force_to_refresh)
                return;

            Debug.Log("decided to refreshing npc states");

            // The order matters: cards, furniture occupation and the consumed-item list are all
            // cleared before any reassignment, so nothing from the previous period carries over
            // into the new one.
            ResetAllNpcStateCard();
            HomeDecoManager.Instance.ClearNpcAnimOccupationStateOfAllMovObjAtScene();
            ResetListOfItemsConsumedAtCurAnimPeriod();

            int total_scene_count = 4;
            // Assigns animations for subscenes 0 to 3, including those not on screen, so every
            // card is up to date before activation.
            for (int s_id = 0; s_id < total_scene_count; s_id++)
                NpcAnimAssigner.Instance.AssignNpcAnimForSubscene(s_id, include_item_consuming_anim);

            // Stores the refresh time, which the next CheckIfNeededToRefreshNpcAnimState call
            // measures against.
            GameTimer.Instance.UpdateLastActionTimeAndSaveIt(TimeActionIdx.LastNpcAnimUpdateTime);
            _needForceRefresh = false;
        }

        //before activate, need to stop all anim/go_active of current scene
        public void ActivateNpcOnlyAtCurrentSubscene()
        {
            int c_scene_id = MainManager.Instance.CurActiveSubsceneId;
            // Hides every NPC first, so NPCs from other subscenes or from the previous assignment
            // do not stay visible.
            NPCListManager.Instance.DisableAllNPCsVisually();

            //activation npc
            foreach (NpcStateCardV2 s_card in npcStateCardList)
            {
                if (s_card.SubsceneId != c_scene_id)
                    continue;

                // A card without an animation (-1) is skipped unless it belongs to a twin NPC.
                if (s_card.GlobalAnimId == -1 && !s_card.IsTwinNpc)
                    continue;

                if (LogNpcAnimRelatedMessage)
                    Debug.Log("npc:" + s_card.NpcId + ", activated at scene:" + c_scene_id
                        + ", x-id:" + s_card.xGlobalId + ", anim:" + s_card.GlobalAnimId + ", order:" + s_card.AnimSortingOrder
                        + ", type:" + s_card.MySpotType + ", tile:" + s_card.MyTileCoord
                        );

                NPCListManager.Instance.AssignAnimationToSpecifiedNpcBasedOnStateCard(s_card);

                //item-consuming related (npc-1: tuanzi)
                if (s_card.NpcId == (int)VirtualNpcDepot.Person.Tuanzi)
                    ConsumeFoodItemWhenRelevantAnimPlayed(s_card.GlobalAnimId);
            }
        }

        //tuanzi-deco-mode npc-anim (anim-id = -1)
        private void ActivateOnlyTuanziAtGivenSubscene(int cur_subscene_id)
        {
            // Deco mode hides every NPC; only Tuanzi's card for this subscene is applied again.
            NPCListManager.Instance.DisableAllNPCsVisually();

            NpcStateCardV2 tuanzi_state_card = FindStateCard((int)VirtualNpcDepot.Person.Tuanzi, cur_subscene_id);
            NPCListManager.Instance.AssignAnimationToSpecifiedNpcBasedOnStateCard(tuanzi_state_card);
        }

        /// <summary>
        /// mov-obj can be added/removed at any given time. Before operating in Deco-mode,
        /// need to check if npc-anim might wont work properly due to the change of mov-obj
        /// </summary>
        /// <param name="mov_obj"></param>
        public void CheckAndHandleIfTuanziIsUsingThisMovObj(CustomDecorationRelated.ObjectMovable mov_obj)
        {
            //"Deco-mode" is considered an special anim "stop", with the following situations:
            //-has mov-obj: keep playing anim. Tuanzi keeps standing.
            //-without/removing mov-obj: switch to static anim
            //so we need to check if this manipulation might actually cause "tuanzi-mov-obj-removal"
            //we only need to care about "Furniture", since scene-obj cannot be moved/removed and there's
            //no other type of anim occupation.
            int c_scene_id = MainManager.Instance.CurActiveSubsceneId;
            // Tuanzi has one card per subscene, so the lookup uses the current subscene.
            NpcStateCardV2 tuanzi_state_card = FindStateCard((int)VirtualNpcDepot.Person.Tuanzi, c_scene_id);
            if (tuanzi_state_card.MySpotType != NpcAnimSpot.SpotType.Furniture)
                return;

            // Acts only when the furniture being changed is the one Tuanzi's animation is bound
            // to, matched by global id.
            if (tuanzi_state_card.xGlobalId != mov_obj.MyGlobalId)
                return;

            NpcAnimAssigner.Instance.ChangeTuanziAnimForDecoMode(c_scene_id);
            NPCListManager.Instance.AssignAnimationToSpecifiedNpcBasedOnStateCard(tuanzi_state_card);

            // Clears the occupation flag once Tuanzi no longer uses the object, so the object can
            // be moved or removed freely.
            mov_obj.SetOccupiedByNpcAnim(false);
        }

        //Reset all npc status (a new random assignment is about to come)
        private void ResetAllNpcStateCard()
        {
            // Tuanzi keeps its SubsceneId because its cards are told apart by subscene in
            // FindStateCard. Clearing it would leave those cards impossible to find.
            foreach (NpcStateCardV2 each_state_card in npcStateCardList)
            {
                //all attributes are reset EXCEPT tuanzi's scene-info
                if (each_state_card.NpcId != (int)VirtualNpcDepot.Person.Tuanzi)
                    each_state_card.SubsceneId = -1;
                each_state_card.GlobalAnimId = -1;
            }
        }

        //if current anim-condition cannot meet new conditions (such as npc without valid anim available),
        //or time-has-passed("2 hours per refreshment"), triggers to refresh the states
        public void ForceToRefreshNpcAnimState()
        {
            // Forces a full refresh that includes item-consuming animations, then activates the
            // current subscene right away rather than waiting for the next switch.
            DetermineToRefreshNpcAnimState(true, true);
            ActivateNpcOnlyAtCurrentSubscene();
        }
        private bool CheckIfNeededToRefreshNpcAnimState()
        {
            if (TEST_ForceRefreshPerSwitch)
                return true;

            // The configured minute array is passed unchanged; the timer decides whether it has
            // expired.
            return GameTimer.Instance.CheckIfNeedToRefresh(
                   TimeActionIdx.LastNpcAnimUpdateTime, timeToRefreshNpcAnimInMinute);
        }

        //<dlg-operation>-----------------
        public void UpdateOneNpcState(NpcStateCardV2 state_card)
        {
            //no matter which state_card, as long as given npc id, return its info.
            NpcStateCardV2 result_card = FindStateCard(state_card.NpcId, state_card.SubsceneId);
            if (result_card == null)
                return;

            result_card.CopyStateCardFrom(state_card);
        }
        public void RemoveOneNpcFromActiveList(int npc_id)
        {
            // Without a subscene id, only non-Tuanzi NPCs can be found, because Tuanzi's lookup
            // requires a matching subscene.
            NpcStateCardV2 state_card = FindStateCard(npc_id);
            if (state_card == null)
                return;

            state_card.SubsceneId = -1;
            state_card.GlobalAnimId = -1;
        }

        public int InquireNpcCurAnimId(int npc_id, int subscene_id = -1)
        {
            NpcStateCardV2 state_card = FindStateCard(npc_id, subscene_id);
            if (state_card == null)
                return -1;
            else
                return state_card.GlobalAnimId;
        }
        public bool CheckIfNpcIsActive(int npc_id, int subscene_id = -1)
        {
            // An NPC counts as inactive both when it has no animation and when no card is found,
            // because both cases give -1.
            return !(InquireNpcCurAnimId(npc_id, subscene_id) == -1);
        }

        //<detail-operation>-------------------
        //search one npc card from condition (npc-id+subscene-id)
        private NpcStateCardV2 FindStateCard(int npc_id, int subscene_id = -1)
        {
            NpcStateCardV2 result_card;
            // Tuanzi is matched by NPC id and subscene. Other NPCs have a single card each and are
            // matched by id only, ignoring subscene_id.
            if (npc_id == (int)VirtualNpcDepot.Person.Tuanzi)
                result_card = npcStateCardList.Find(x => (x.NpcId == npc_id && x.SubsceneId == subscene_id));
            else
                result_card = npcStateCardList.Find(x => (x.NpcId == npc_id));

            // Logs an error and returns null when no card matches; callers that check for null
            // simply return.
            if (result_card == null)
                Debug.LogError("can't find npc(" + npc_id + "), scene(" + subscene_id + ") in state card list");

            return result_card;
        }

        //search 
        public int FindWhereTheNpcIsForNow(int npc_id)
        {
            return npcGlobalSchedule.FindWhereTheNpcIsForNow(npc_id);
        }

        //return npcIds in list
        public List<int> GetAllAvailableNpcsForTheSpecifiedSubscene(int subscene_id)
        {
            List<int> available_npc_list = npcGlobalSchedule.GetAllAvailableNpcsForTheSpecifiedSubscene(subscene_id);
            // Takes the schedule's candidates and returns them after NPCListManager has removed
            // the NPCs it skips.
            return NPCListManager.Instance.RemoveSkippedNpcFromList(available_npc_list);
        }

        //nor save/load related======
        private void InitializeStateCards()
        {
            int total_subscene_count = MainManager.Instance.TotalSubsceneCount;

            // Builds 14 default cards. With 4 subscenes, cards 0 to 3 are Tuanzi for subscenes 0
            // to 3, and cards 4 to 13 get NPC ids 2 to 11 (i - 2) with no subscene (-1).
            int total_initial_npc_count = 14;
            NpcStateCardV2[] init_cards = new NpcStateCardV2[total_initial_npc_count];

            //the first npc card is tuanzi, whose attr. is kinda different from others,
            //(can be at any of the 4 sub-scenes)
            for (int i = 0; i < total_subscene_count; i++)
                init_cards[i] = new NpcStateCardV2((int)VirtualNpcDepot.Person.Tuanzi, i);

            //the remaining npcs share base setups
            for (int i = total_subscene_count; i < total_initial_npc_count; i++)
                init_cards[i] = new NpcStateCardV2(i - 2, -1);

            LoadNpcStateCardsFromList(init_cards);
        }

        public void LoadNpcStateCardsFromList(NpcStateCardV2[] saved_cards)
        {
            // Replaces the whole list. Each entry is built anew from the given card rather than
            // stored by reference to the incoming array element.
            npcStateCardList.Clear();
            for (int i = 0; i < saved_cards.Length; i++)
                npcStateCardList.Add(new NpcStateCardV2(saved_cards[i]));
        }

        public NpcStateCardV2[] ExportNpcStateCards()
        {
            // Builds a new card from each stored card, so the returned array is separate from the
            // live list.
            NpcStateCardV2[] exported_cards = new NpcStateCardV2[npcStateCardList.Count];
            for (int i = 0; i < exported_cards.Length; i++)
                exported_cards[i] = new NpcStateCardV2(npcStateCardList[i]);

            return exported_cards;
        }

        //1-4----tuanzi food-item-comsumption(Nori related)-------
        public void LoadItemsConsumedAtCurAnimPeriod(int[] consumed_item_ids)
        {
            // Null is what the exporter returns for an empty list. In that case the current list
            // is left as it is rather than cleared.
            if (consumed_item_ids == null)
                return;

            listOfItemsConsumedAtCurAnimPeriod.Clear();
            for (int i = 0; i < consumed_item_ids.Length; i++)
            {
                Item item = ItemPoolManager.Instance.GetOneItemByID(consumed_item_ids[i]);
                listOfItemsConsumedAtCurAnimPeriod.Add(item);
            }
        }

        public int[] ExportItemsConsumedAtCurAnimPeriod()
        {
            int count = listOfItemsConsumedAtCurAnimPeriod.Count;
            // Returns null rather than an empty array when nothing has been consumed in this
            // period.
            if (count == 0)
                return null;

            int[] export_item_ids = new int[count];
            for (int i = 0; i < count; i++)
                export_item_ids[i] = listOfItemsConsumedAtCurAnimPeriod[i].ItemID;

            return export_item_ids;
        }

        private void ResetListOfItemsConsumedAtCurAnimPeriod()
        {
            listOfItemsConsumedAtCurAnimPeriod.Clear();
        }

        private void ConsumeFoodItemWhenRelevantAnimPlayed(int anim_id)
        {
            Debug.Log("checking if needed to consume food-item. anim-id:" + anim_id);

            // -1 means no animation, so nothing is consumed.
            if (anim_id == -1)
            {
                Debug.Log("if needed? false");
                return;
            }

            List<Item> items_to_remove = FindItemsTobeRemovedWhenGivenAnimIsActivated(anim_id);

            if (items_to_remove.Count == 0)
            {
                Debug.Log("if needed? false");
                return;
            }

            List<Item> items_to_really_remove = new List<Item>();
            foreach (Item item in items_to_remove)
            {
                // Only items not yet consumed in this refresh period are removed, and they are
                // recorded first. Two activations of the same animation within one period remove
                // an item only once.
                if (!listOfItemsConsumedAtCurAnimPeriod.Contains(item))
                {
                    items_to_really_remove.Add(item);
                    listOfItemsConsumedAtCurAnimPeriod.Add(item);
                }
                else
                    Debug.Log(item.name + " already consumed at cur-anim-period. skept.");
            }

            foreach (Item item in items_to_really_remove)
            {
                Debug.Log("removing item (" + item.name + ") when anim (" + anim_id + ") activated.");
                PlayerDataManager.Instance.RemoveOneItemFromInventory(item.ItemID);
            }
        }

        public List<Item> FindItemsTobeRemovedWhenGivenAnimIsActivated(int anim_id)
        {
            return animToRemoveItemTable.FindItemsToRemoveWhenGivenAnimIsActivated(anim_id);
        }

        //some involed manager-objs
        public static NpcGlobalManagerV2 Instance { get; private set; }
        /// <summary>
        /// Read by the activation loop to decide whether to log each activated card.
        /// </summary>
        public bool LogNpcAnimRelatedMessage => TEST_LogNpcAnimRelatedMessage;

        //----------------------------
        //core card table-----
        [SerializeField] private NPCScheduleRelated.NpcGlobalSchedule npcGlobalSchedule;
        /// <summary>
        /// The live state cards. InitializeStateCards and LoadNpcStateCardsFromList replace this
        /// list; a refresh resets it.
        /// </summary>
        private List<NpcStateCardV2> npcStateCardList = new List<NpcStateCardV2>();


        /// <summary>
        /// When set, every check counts as due, so each scene switch refreshes.
        /// </summary>
        [SerializeField] private bool TEST_ForceRefreshPerSwitch;
        [SerializeField] private bool TEST_LogNpcAnimRelatedMessage = true;

        /// <summary>
        /// Passed to GameTimer as the refresh period for NPC animations.
        /// </summary>
        [SerializeField] private int[] timeToRefreshNpcAnimInMinute;
        [SerializeField] private NpcAnimToRemovItemTable animToRemoveItemTable;
        //once a npc plays a anim that requires a item-consumption, prevent it to be remove again
        //during the current anim-period of time (2hours)
        private List<Item> listOfItemsConsumedAtCurAnimPeriod = new List<Item>();

        /// <summary>
        /// Set while an xday blog is pending. The next DetermineToRefreshNpcAnimState call is then
        /// forced and clears the flag.
        /// </summary>
        private bool _needForceRefresh;
    }
}
