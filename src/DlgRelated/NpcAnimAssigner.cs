using System.Collections.Generic;
using UnityEngine;
using CustomDecorationRelated; 
namespace DlgRelated
{
    // this one exists in every scene, is prefab.
    public class NpcAnimAssigner : MonoBehaviour
    {
        /// <summary>
        /// Singleton holding each NPC's animation pieces and the static animation spots. It fills
        /// NPC state cards for a subscene.
        /// </summary>
        public static NpcAnimAssigner Instance { get; private set; }
        [SerializeField] NpcAnimNode[] totalNpcAnimNodes;
        [SerializeField] NpcStaticAnimSpot[] totalStaticAnimSpots;
        [SerializeField] private NpcAnimPiece tuanziAnimForDeco;

        [Tooltip("will attempt to use this anim-piece at next refresh if possible.")]
        [SerializeField] private NpcAnimPiece Test_TuanziAnim;
        private void Awake()
        {
            if (Instance == null)
                Instance = this;
            else if (Instance != this)
                Destroy(gameObject);

            InitAtAwake();
        }
        [System.Serializable]
        public class NpcAnimNode
        {
            public int myNpcId;

            public bool isTwinNpc; // only twin npc (but may either be main or support) needs to set this
                                           // true. all other npc will use node's specific function and fill in
                                           // result to a given state-card.

            public NpcAnimPiece[] myAnimPieces;

            /// <summary>
            /// Prefers pieces whose strict condition holds and falls back to weak-condition pieces
            /// only when none do. Returns null when neither list has a piece. Random.Range with int
            /// bounds excludes the max, so a count of 3 yields index 0, 1 or 2.
            /// </summary>
            public NpcAnimPiece PrepareAnimPieceForGivenSubscene(int subscene_id
                , bool include_item_cosuming_anim)
            {
                List<NpcAnimPiece> certain_cond_pieces
                    = FindAllPiecesWithCertainCondMetForSubscene(subscene_id, include_item_cosuming_anim, false);
                if (certain_cond_pieces.Count != 0)
                {
                    int count = certain_cond_pieces.Count;
                    int cur_target_inx = Random.Range(0, count);

                    return certain_cond_pieces[cur_target_inx];
                }
                else
                {
                    // big possibility this is a weak-cond piece for seeking.
                    List<NpcAnimPiece> weak_cond_pieces = FindAllPiecesWithCertainCondMetForSubscene(
                        subscene_id, include_item_cosuming_anim, true);

                    if (weak_cond_pieces.Count != 0)
                    {
                        int count = weak_cond_pieces.Count;
                        int cur_target_inx = Random.Range(0, count);

                        return weak_cond_pieces[cur_target_inx];
                    }
                    else
                        return null;
                }
            }

            /// <summary>
            /// A piece is kept when its condition holds and either it consumes no item or
            /// item-consuming pieces are allowed. E.g. a consuming piece with
            /// include_item_cosuming_anim false is left out.
            /// </summary>
            List<NpcAnimPiece> FindAllPiecesWithCertainCondMetForSubscene(
                int subscene_id, bool include_item_cosuming_anim, bool is_weak_cond = true)
            {
                List<NpcAnimPiece> piece_list = new List<NpcAnimPiece>();
                foreach (var one_piece in myAnimPieces)
                {
                    if (
                        one_piece.CheckIfCertainCondIsMetForSubscene(subscene_id, is_weak_cond) 
                        && !(one_piece.CheckIfWillCauseItemConsumption() && !include_item_cosuming_anim)
                       )
                    {
                        piece_list.Add(one_piece);
                    }
                }

                return piece_list;
            }
        }

        /// <summary>
        /// Static spot ids are their array indices, which FindStaticAnimSpotById relies on.
        /// Reordering totalStaticAnimSpots changes every id.
        /// </summary>
        void InitAtAwake()
        {
            // init instance ids for static spots according to their order in list (easy for debug).
            for(int p = 0; p < totalStaticAnimSpots.Length; p ++)
            {
                totalStaticAnimSpots[p].MyGlobalId = p;
            }
        }

        
        /// <summary>
        /// Order matters. This subscene's spots are freed and the shared floor and furniture
        /// results recomputed before any NPC's piece is picked, so every pick starts from fresh
        /// state.
        /// </summary>
        public void AssignNpcAnimForSubscene(int subscene_id, bool include_item_consuming_anim = true)
        {
            // note this info may differ but we leave it to manager for judgement.
            // this ctrl will simply ask manager: are you still this npc? are you still available?

            // at start of each new day, prepare anim for all npc at home.
            List<int> available_npc_list = NpcGlobalManagerV2.Instance.
                GetAllAvailableNpcsForTheSpecifiedSubscene(subscene_id);

            ResetStaticSpotOccupationForSubscene(subscene_id);

            // floor-tile's availability may impact furniture's previous settlement.
            // plus we need to know floor-tile availability for root npc, so let's pre-compute changes.
            PreComputeSharedResultsForGivenSubscene(subscene_id); 
            foreach (var one_npc_id in available_npc_list)
            {
                // NPCs without an anim node get no state card this round.
                NpcAnimNode cur_node = FindAnimNodeForGivenNpc(one_npc_id);
                if (cur_node != null)
                {
                    // A fresh card is built per NPC on each call. Only cards that reach
                    // UpdateOneNpcState take effect.
                    NpcStateCardV2 toBe_state_card = new NpcStateCardV2(one_npc_id, subscene_id);
                    toBe_state_card.IsTwinNpc = cur_node.isTwinNpc;

                    // twin-npc and normal npc get anim piece and is filled in using different manners.
                    if (!cur_node.isTwinNpc)
                    {
                        #region NonTwinNpcProcedure
                        NpcAnimPiece cur_prepared_anim_piece = cur_node.PrepareAnimPieceForGivenSubscene(
                                    subscene_id, include_item_consuming_anim);

                        // Test Code Only
                        if (one_npc_id == (int)VirtualNpcDepot.Person.Tuanzi && (Test_TuanziAnim != null))
                        {
                            // Test_TuanziAnim replaces the picked piece only if its weak condition
                            // holds and its item use is allowed, the same filter regular
                            // weak-condition pieces pass.
                            bool is_fit_test_anim = Test_TuanziAnim.
                                       CheckIfCertainCondIsMetForSubscene(subscene_id, true);

                            if (Test_TuanziAnim.CheckIfWillCauseItemConsumption() 
                                             && !include_item_consuming_anim)
                                is_fit_test_anim = false;

                            if (is_fit_test_anim)
                                cur_prepared_anim_piece = this.Test_TuanziAnim;
                        }
                        // end
                        if (cur_prepared_anim_piece == null)
                            continue;

                        // Reached only with a non-null piece; NPCs with no fitting piece were
                        // skipped above.
                        NpcAnimSpot prepared_spot = cur_prepared_anim_piece.RandomlyPickOneAvailableSpotForSubscene(
                                  subscene_id);

                        cur_prepared_anim_piece.FillInDetailOfStateCard(toBe_state_card, prepared_spot);
                        #endregion
                    }
                    else if(one_npc_id == 5)
                    {
                        // fill in the twin's anim data directly from its counterpart.
                        int twin_anim_id = NpcGlobalManagerV2.Instance.
                                     InquireNpcCurAnimId(4);
                                  
                        // The twin with id 5 gets only npc 4's animation id; other card fields
                        // keep their constructor values. Other twin ids are skipped. The value is
                        // read at this point in the loop, so list order decides whether it
                        // reflects this round.
                        toBe_state_card.GlobalAnimId = twin_anim_id;
                    }
                    else
                        continue;
                    NpcGlobalManagerV2.Instance.UpdateOneNpcState(toBe_state_card);
                }
            }
        }

        /// <summary>
        /// Forces one piece onto one NPC, checking only the weak condition. Unlike the per-subscene
        /// assignment, it does not free spots or filter item-consuming pieces. If the condition
        /// fails, it logs and changes no NPC state.
        /// </summary>
        public void OverrideNpcAnimStateCard(int subscene_id, int npc_id,
           NpcAnimPiece target_anim_piece, bool is_twin_npc = false)
        {
            NpcStateCardV2 toBe_state_card = new NpcStateCardV2(npc_id, subscene_id);
            toBe_state_card.IsTwinNpc = is_twin_npc;

            // if the npc happens to be a twin-npc, its twin will be overriden as well
            // BUT WE DO NOT generate state card for two-way twin-npc.

            // reinit
            PreComputeSharedResultsForGivenSubscene(subscene_id);

            // for safety, make sure anim-piece's cond meet target subscene.
            if(!target_anim_piece.CheckIfCertainCondIsMetForSubscene(subscene_id, true))
            {
                Debug.LogError("anim-piece " + target_anim_piece.name + " cannot be used for subscene:"
                    + subscene_id + ", npc-id:" + npc_id);
                return;
            }

            // random pick one specific anim-spot
            NpcAnimSpot prepared_spot = target_anim_piece.RandomlyPickOneAvailableSpotForSubscene(
                      subscene_id);

            target_anim_piece.FillInDetailOfStateCard(toBe_state_card, prepared_spot);
            NpcGlobalManagerV2.Instance.UpdateOneNpcState(toBe_state_card);
        }

        #region PreComputedResultHandling
        public bool PreComputed_IsFloorTileAvailable_2x2 { get; private set; }
        public bool PreComputed_IsFloorTileAvailable_4x4 { get; private set; }
        public bool PreComputed_IsFurnitureAvailable_Chair { get; private set; }
        public bool PreComputed_IsFurnitureAvailable_Bed { get; private set; }

        /// <summary>
        /// All four flags are cleared first, so with no floor tile set every flag stays false,
        /// furniture included. Each tile size is checked only until one set has a free spot of that
        /// size. A set with a 4x4 spot but no 2x2 spot sets only the 4x4 flag.
        /// </summary>
        void PreComputeSharedResultsForGivenSubscene(int subscene_id)
        {
            // reset
            this.PreComputed_IsFloorTileAvailable_2x2 = false;
            this.PreComputed_IsFloorTileAvailable_4x4 = false;
            this.PreComputed_IsFurnitureAvailable_Chair = false;
            this.PreComputed_IsFurnitureAvailable_Bed = false;

            // first: fetch all floor tile-set, which can well-fit this subscene.
            List<TileSetHolder> all_floor_static_tile_sets =
                InventoryRelated.HomeDecoManager.Instance.FindStaticFloorTileSetForSubscene(subscene_id);

            // if no floor tile set existed, do not proceed.
            if (all_floor_static_tile_sets.Count == 0)
                return;

            // second: prepare all furniture data which is within this subscene - chair, bed.
            PreComputed_IsFurnitureAvailable_Bed 
                               = InventoryRelated.HomeDecoManager.Instance.CheckIfContainsFurnitureTypeForSubscene(
                                       InventoryRelated.ItemTypeTag.Bed, subscene_id);
            PreComputed_IsFurnitureAvailable_Chair
                               = InventoryRelated.HomeDecoManager.Instance.CheckIfContainsFurnitureTypeForSubscene(
                                       InventoryRelated.ItemTypeTag.Chair, subscene_id);

            PreComputed_BedGlobalIdList.Clear();
            PreComputed_BedGlobalIdList = 
                InventoryRelated.HomeDecoManager.Instance.FindCertainTypeOfFurnitureForSubscene(
                    InventoryRelated.ItemTypeTag.Bed, subscene_id);

            PreComputed_ChairGlobalIdList.Clear();
            PreComputed_ChairGlobalIdList =
                InventoryRelated.HomeDecoManager.Instance.FindCertainTypeOfFurnitureForSubscene(
                    InventoryRelated.ItemTypeTag.Chair, subscene_id);

            // third: check each such floor-tile set (update the two bool global values).
            foreach (var one_set in all_floor_static_tile_sets)
            {
                // for anim-piece that may need 2x2 tile, quick check for 2x2
                if(!this.PreComputed_IsFloorTileAvailable_2x2)
                if(one_set.CheckIfExistsAvailableFloorSpot(new Vector2Int(2, 2)))
                this.PreComputed_IsFloorTileAvailable_2x2 = true;

                // for anim-piece that may need 4x4 tile, quick check for 4x4
                if (!this.PreComputed_IsFloorTileAvailable_4x4)
                    if(one_set.CheckIfExistsAvailableFloorSpot(new Vector2Int(4, 4)))
                        this.PreComputed_IsFloorTileAvailable_4x4 = true;
            }
        }
        #endregion

        /// <summary>
        /// Frees only this subscene's spots; other subscenes keep their occupation.
        /// </summary>
        private void ResetStaticSpotOccupationForSubscene(int subscene_id)
        {
            // reset occupied spot is simply record all spot's occupation as false.
            foreach (var spot in totalStaticAnimSpots)
            {
                if (spot.MySubsceneId == subscene_id)
                    spot.IsOccupied = false;
            }
        }

        /// <summary>
        /// The first node with a matching id wins. A missing node is only logged, and callers skip
        /// that NPC.
        /// </summary>
        private NpcAnimNode FindAnimNodeForGivenNpc(int npc_id)
        {
            foreach (var one_node in this.totalNpcAnimNodes)
            {
                if (one_node.myNpcId == npc_id)
                    return one_node;
            }

            Debug.Log("cannot find anim-node of npc-id:" + npc_id);
            return null;
        }

        /// <summary>
        /// Valid ids run from 0 to Length-1. E.g. with 12 spots, id 12 logs an error and returns
        /// null.
        /// </summary>
        public NpcStaticAnimSpot FindStaticAnimSpotById(int static_spot_global_id)
        {
            int count = this.totalStaticAnimSpots.Length;
            if (static_spot_global_id >= 0 && static_spot_global_id < count)
                return this.totalStaticAnimSpots[static_spot_global_id];
            else
                Debug.LogError("cannot find static-spot-id:" + static_spot_global_id);
            return null;
        }

        #region pre-computed furniture lists to boost up repetitive searching.
        /// <summary>
        /// Replaced with a new list on each precompute, so a reference held from earlier may point
        /// at an older subscene's list.
        /// </summary>
        public List<int> PreComputed_ChairGlobalIdList { get; private set; } = new List<int>();

        public List<int> PreComputed_BedGlobalIdList { get; private set; } = new List<int>();
        #endregion

        #region invisible npc only used at deco mode
        public void ChangeTuanziAnimForDecoMode(int cur_subscene_id)
        {
            // Only subscene ids up to 1 pass; larger ids log an error and change nothing.
            if(cur_subscene_id > 1)
            {
                Debug.LogError("asking tuanzi to move to deco-pos but not home or yard.");
                return;
            }

            // deco-mode only happens at home or yard
            NpcStateCardV2 toBe_state_card = new NpcStateCardV2((int)VirtualNpcDepot.Person.Tuanzi, cur_subscene_id);
            NpcAnimSpot prepared_spot = tuanziAnimForDeco.RandomlyPickOneAvailableSpotForSubscene(
                      cur_subscene_id);

            // for tuanzi's deco-only anim we will not pre-think about occupation
            var staticSpot = this.FindStaticAnimSpotById(prepared_spot.staticSpotGlobalId);
            staticSpot.IsOccupied = false;

            tuanziAnimForDeco.FillInDetailOfStateCard(toBe_state_card, prepared_spot);
            NpcGlobalManagerV2.Instance.UpdateOneNpcState(toBe_state_card);
        }
        #endregion
    }
}
