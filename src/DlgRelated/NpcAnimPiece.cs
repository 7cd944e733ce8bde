/*
 * Describes one NPC animation as a ScriptableObject: the animation ID for each facing direction,
 * the spots where it can be played, and the time and item conditions for playing it.
 * CheckIfCertainCondIsMetForSubscene needs both the conditions and at least one spot usable with
 * fieldTileSize in the subscene. RandomlyPickOneAvailableSpotForSubscene picks among those same
 * usable spots, and FillInDetailOfStateCard fills an NpcStateCardV2 according to the picked spot's
 * type, choosing a direction node, sorting order, target object and bias. Failure is marked by
 * setting the card's GlobalAnimId to -1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DlgRelated
{
    [CreateAssetMenu(fileName = "NewAnimPiece", menuName = "Dialogue/New NPC Anim Piece")]
    public class NpcAnimPiece : ScriptableObject
    {
        /// <summary>
        /// Maps one of four facing directions to an animation ID and an isNegativeSign flag, both
        /// copied onto the state card when this direction is picked.
        /// </summary>
        [System.Serializable]
        public class DirecNode
        {
            public enum DirecMode { LeftOutside, LeftInside, RightInside, RightOutside };
            public DirecMode facingDirec;
            public int animId;
            public bool isNegativeSign;
        }

        [System.Serializable]
        public class AnimPieceCondition
        {
            // conditions defined in time format, for example 8:00 ~ 13:00
            [System.Serializable]
            public class TimeRangeNode
            {
                [Tooltip("value is inclusive")]
                public int StartHour;
                [Tooltip("value is inclusive")]
                public int StartMin;
                [Tooltip("value is inclusive")]
                public int EndHour;
                [Tooltip("value is inclusive")]
                public int EndMin;

                /// <summary>
                /// Treats both ends as inclusive and turns hours and minutes into fractional hours
                /// using a factor of about 1/60: for 8:30 to 13:00, 13:00 gives 13.0 and matches,
                /// while 8:29 gives about 8.483, below the start of about 8.500, and fails. The
                /// hour test first rejects hours outside StartHour..EndHour, so a range whose end
                /// hour is before its start hour matches no time.
                /// </summary>
                public bool CheckIfCurTimeIsInMyRange(int cur_hour, int cur_min)
                {
                    if (cur_hour < StartHour || cur_hour > EndHour)
                    {
                        return false;
                    }
                    float _RatioMin = 0.01667f;
                    float _startTimef = StartHour + (StartMin * _RatioMin);
                    float _endTimef = EndHour + (EndMin * _RatioMin);
                    float _nowTimef = cur_hour + (cur_min * _RatioMin);
                    if (_nowTimef < _startTimef || _nowTimef > _endTimef)
                    {
                        return false;
                    }

                    return true;
                }
            }
            public TimeRangeNode[] strongTimeConditions;    // npc go to certain anim as soon as possible during strong-time
            public TimeRangeNode[] weakTimeConditions;  // npc go to target anim in a not so hurry maner
            public InventoryRelated.Item[] requiredItems;

            /// <summary>
            /// Weak is the default; passing false checks only the strong time ranges, and the
            /// subscene ID matters only for the weak check's item test.
            /// </summary>
            public bool CheckIfCertainCondIsMetForSubscene(int subscene_id, bool is_weak_cond = true)
            {
                if (!is_weak_cond)
                {
                    return CheckIfStrongConditionIsMetForSubscene(subscene_id);
                }
                return CheckIfWeakConditionIsMetForSubscene(subscene_id);
            }

            /// <summary>
            /// Strong conditions are met only when at least one strong range contains the current
            /// time from GameTimer; a null or empty array counts as not met.
            /// </summary>
            private bool CheckIfStrongConditionIsMetForSubscene(int subscene_id)
            {
                if (strongTimeConditions == null)
                {
                    return false;
                }
                if (strongTimeConditions.Length == 0)
                {
                    return false;
                }
                int _CurHour = GameTimer.Instance.SystemTimeNow.Hour;
                int _CurMins = GameTimer.Instance.SystemTimeNow.Minute;
                foreach (var _eachCond in strongTimeConditions)
                {
                    if (_eachCond.CheckIfCurTimeIsInMyRange(_CurHour, _CurMins))
                    {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Unlike the strong check, missing time ranges do not fail here: with no weak ranges
            /// only the items are tested, and with no required items the condition is met outright.
            /// </summary>
            private bool CheckIfWeakConditionIsMetForSubscene(int subscene_id)
            {
                if (weakTimeConditions != null && weakTimeConditions.Length != 0)
                {
                    // check if time is met first
                    bool _IsTimeMet = false;
                    int _CurHour = GameTimer.Instance.SystemTimeNow.Hour;
                    int _CurMins = GameTimer.Instance.SystemTimeNow.Minute;
                    foreach (var _eachCond in weakTimeConditions)
                    {
                        if (_eachCond.CheckIfCurTimeIsInMyRange(_CurHour, _CurMins))
                        {
                            _IsTimeMet = true;
                            break;
                        }
                    }
                    // if time is not matching with any of the cond, return false because I cannot go this anim at current time
                    if (!_IsTimeMet)
                    {
                        return false;
                    }
                    // otherwise continue checking if each required item is met
                }

                if (requiredItems != null)
                {
                    // check if it is matching with each item
                    foreach (var _eachItem in requiredItems)
                    {
                        if (!CheckIfOwnSpecificItem(_eachItem, subscene_id))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            /// <summary>
            /// A required item counts as owned when the player holds at least one of it; otherwise
            /// only a bedding item can still pass, and only if the precomputed bed-availability
            /// flag is set and the subscene has furniture carrying that item ID.
            /// </summary>
            private bool CheckIfOwnSpecificItem(InventoryRelated.Item required_item, int subscene_id)
            {
                // 1) check if holding this specific item (ex: milk)
                if (PlayerDataManager.Instance.GetTheCountsOfCertainItem(required_item.ItemID) > 0)
                {
                    return true;
                }
                // 2) check if I can build something (ex: bed) that is also acceptable to this npc
                if (!required_item.IsBedding)
                {
                    return false;
                }
                if (!NpcAnimAssigner.Instance.PreComputed_IsFurnitureAvailable_Bed)
                {
                    return false;
                }
                if (InventoryRelated.HomeDecoManager.Instance.CheckIfContainFurnitureWithSubItemAtGivenSubscene(
                        required_item.ItemID, subscene_id))
                {
                    return true;
                }
                return false;
            }
            // ** ex: sleep usually requires the char have a bed, we can 
            //      pre-define "bed" as default value inside this class
            public InventoryRelated.Item RequiredBeddingItem
            {
                // Returns the first bedding item among requiredItems, or null; the furniture
                // filler passes it on when picking a piece of furniture.
                get
                {
                    if (requiredItems == null)
                    {
                        return null;
                    }
                    foreach (var _eachItem in requiredItems)
                    {
                        if (_eachItem.IsBedding)
                        {
                            return _eachItem;
                        }
                    }
                    return null;
                }
            }
        }

        public DirecNode[] direcNodes;
        public NpcAnimSpot[] supportableSpots;
        public AnimPieceCondition myCondition;
        public Vector2Int fieldTileSize;

        /// <summary>
        /// Both the condition and at least one supportable spot must pass; spot usability uses this
        /// piece's fieldTileSize, the same test RandomlyPickOneAvailableSpotForSubscene applies.
        /// </summary>
        public bool CheckIfCertainCondIsMetForSubscene(int subscene_id, bool is_weak_cond = true)
        {
            var _IsCondMet = myCondition.CheckIfCertainCondIsMetForSubscene(subscene_id, is_weak_cond);
            if (!_IsCondMet)
            {
                return false;
            }
            foreach (var _eachSpot in supportableSpots)
            {
                if (_eachSpot.CheckIfIcanBeUsedInSubscene(subscene_id, this.fieldTileSize))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Collects every spot usable in the subscene and picks one uniformly; the int overload of
        /// Random.Range excludes its upper bound, so with 3 usable spots the index is 0, 1 or 2.
        /// </summary>
        public NpcAnimSpot RandomlyPickOneAvailableSpotForSubscene(int subscene_id)
        {
            var _PickedList = new List<NpcAnimSpot>();
            foreach (var _eachSpot in supportableSpots)
            {
                if (_eachSpot.CheckIfIcanBeUsedInSubscene(subscene_id, this.fieldTileSize))
                {
                    _PickedList.Add(_eachSpot);
                }
            }
            int _NumOfSpot = _PickedList.Count;
            int _Choice = UnityEngine.Random.Range(0, _NumOfSpot);
            return _PickedList[_Choice];
        }
        // ** the NpcStateCard contains all necessary info for NpcGlobalManagerV2 to process anim-calculation-alt-updates
        public void FillInDetailOfStateCard(NpcStateCardV2 state_card, NpcAnimSpot picked_spot)
        {
            // The spot type selects which filler runs; an unlisted type leaves the card unchanged.
            switch (picked_spot.mySpotType)
            {
                case NpcAnimSpot.SpotType.Static:
                    FillInDetailOfStateCard_StaticSpot(state_card, picked_spot);
                    break;
                case NpcAnimSpot.SpotType.FloorTile:
                    FillInDetailOfStateCard_FloorSpot(state_card, picked_spot);
                    break;
                case NpcAnimSpot.SpotType.Furniture:
                    FillInDetailOfStateCard_FurnitureSpot(state_card, picked_spot);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Picks a furniture object by passing the required bedding item, or null, to the spot's
        /// furniture picker, then records its global ID and takes the card's sorting order from it.
        /// When the spot follows the furniture's facing, the direction node comes from that facing;
        /// otherwise FillInAnimIdAndBias picks a random direction. Every failure sets GlobalAnimId
        /// to -1 and returns before the furniture is marked occupied.
        /// </summary>
        private void FillInDetailOfStateCard_FurnitureSpot(NpcStateCardV2 state_card, NpcAnimSpot picked_spot)
        {
            state_card.MySpotType = NpcAnimSpot.SpotType.Furniture;
            var _TestRequiredBedding = myCondition.RequiredBeddingItem;
            var _FurnitureGlobalId = picked_spot.RandomlyPickOneAvailableFurnitureSpot(state_card.SubsceneId, _TestRequiredBedding);
            if (_FurnitureGlobalId == -1)
            {
                state_card.GlobalAnimId = -1;
                return;
            }
            state_card.xGlobalId = _FurnitureGlobalId;
            var _FurnitureObj = InventoryRelated.HomeDecoManager.Instance.FindMovObjByGlobalId(_FurnitureGlobalId);
            // 2022.10.19 update: setup anim-sorting-order for furniture-scored spots
            state_card.AnimSortingOrder = _FurnitureObj.CurSortingOrder;
            bool _IsDirecSynced = picked_spot.isSyncedWtihFurnitureDirec;
            if (_IsDirecSynced)
            {
                var _FurnitureDirec = _FurnitureObj.FacingDirec;
                var _AnimDirec = picked_spot.PickDirecModeBasedOnDirecVec(_FurnitureDirec);
                var _DirecNode = FindDirecNode(_AnimDirec);
                if (_DirecNode == null)
                {
                    state_card.GlobalAnimId = -1;
                    return;
                }
                state_card.GlobalAnimId = _DirecNode.animId;
                state_card.isNegativeSign = _DirecNode.isNegativeSign;
            }
            // Furniture with no butt-type tiles cannot host the animation, so the card is marked
            // failed.
            int _ButtSpotCounts = _FurnitureObj.MyCarryingTileSet.GetNumOfButtType();
            if (_ButtSpotCounts == 0)
            {
                state_card.GlobalAnimId = -1;
                return;
            }
            // The int upper bound of Random.Range is exclusive, so adding 1 gives codes from 1
            // through the count: with 3 butt tiles the code is 1, 2 or 3.
            int _Choice = UnityEngine.Random.Range(1, _ButtSpotCounts + 1);     // butt-code starts from 1
            state_card.MyButtSpotCode = (byte)_Choice;
            // Passing the sync flag keeps the direction chosen above and only adds a random bias.
            FillInAnimIdAndBias(state_card, picked_spot, _IsDirecSynced);
            if (state_card.GlobalAnimId == -1)
                return;
            // Reached only when an animation ID was set, so a failed card never leaves the
            // furniture occupied.
            _FurnitureObj.SetOccupiedByNpcAnim(true);
            if (NpcGlobalManagerV2.Instance.LogNpcAnimRelatedMessage)
            {
                Debug.Log("npc:" + state_card.NpcId + " picked " + "furniture (" + _FurnitureObj.name + ") " +
                "global-id:" + state_card.xGlobalId + ", subscene:" + state_card.SubsceneId +
                ", is-direc-synced?" + _IsDirecSynced + ", butt-code:" + state_card.MyButtSpotCode +
                ". anim-piece" + this.name);
            }
        }
        /// <summary>
        /// Picks a free floor tile that fits fieldTileSize and records its tile set, coordinate,
        /// field size and tile-type sorting order before choosing direction and bias.
        /// </summary>
        private void FillInDetailOfStateCard_FloorSpot(NpcStateCardV2 state_card, NpcAnimSpot picked_spot)
        {
            state_card.MySpotType = NpcAnimSpot.SpotType.FloorTile;
            var _PickedTile = picked_spot.RandomlyPickOneAvailableFloorSpot(state_card.SubsceneId, this.fieldTileSize);
            if (_PickedTile == null)
            {
                state_card.GlobalAnimId = -1;
                return;
            }
            state_card.xGlobalId = _PickedTile.MySetHolder.MyGlobalId;
            state_card.MyTileCoord = _PickedTile.TileCoord;
            state_card.MyFieldSize = this.fieldTileSize;
            state_card.AnimSortingOrder = _PickedTile.MySetHolder.GetSortingOrderForMovObjBasedOnMyTileType();
            FillInAnimIdAndBias(state_card, picked_spot);
            // This log is limited to the NPC with ID 1 and appears only when NPC animation logging
            // is on.
            if (state_card.NpcId == 1 && NpcGlobalManagerV2.Instance.LogNpcAnimRelatedMessage)
            {
                Debug.Log("npc-" + state_card.NpcId + " picked floor-spot, tile-set" + _PickedTile.MySetHolder.MyGlobalId +
                ", " + _PickedTile.TileCoord +
                ", subscene-" + state_card.SubsceneId + ". anim-piece: " + this.name);
            }
        }
        private void FillInDetailOfStateCard_StaticSpot(NpcStateCardV2 state_card, NpcAnimSpot picked_spot)
        {
            state_card.MySpotType = NpcAnimSpot.SpotType.Static;
            state_card.xGlobalId = picked_spot.staticSpotGlobalId;
            var _StaticAnimSpot = NpcAnimAssigner.Instance.FindStaticAnimSpotById(picked_spot.staticSpotGlobalId);
            state_card.AnimSortingOrder = _StaticAnimSpot.AnimSortingOrder;
            // The static spot is marked occupied before the direction is chosen and released again
            // if no direction node matched.
            _StaticAnimSpot.IsOccupied = true;
            FillInAnimIdAndBias(state_card, picked_spot);
            if (state_card.GlobalAnimId == -1)
                _StaticAnimSpot.IsOccupied = false;
            if (state_card.NpcId == 1 && NpcGlobalManagerV2.Instance.LogNpcAnimRelatedMessage)
            {
                Debug.Log("npc:" + state_card.NpcId + " picked static-spot. id:" +
                picked_spot.staticSpotGlobalId + ", subscene:" + state_card.SubsceneId +
                ". anim-piece: " + this.name);
            }
        }
        /// <summary>
        /// Sets GlobalAnimId and isNegativeSign from a randomly chosen usable direction unless the
        /// direction was already synced to furniture; the bias is then picked, except when the
        /// random direction has no node and the method returns early.
        /// </summary>
        private void FillInAnimIdAndBias(NpcStateCardV2 state_card, NpcAnimSpot picked_spot,
                                            bool is_direc_synced = false)
        {
            if (!is_direc_synced)
            {
                var _PickedAnimDirec = picked_spot.RandomlyPickOneUsableDirec();
                var _DirecNode = FindDirecNode(_PickedAnimDirec);
                if (_DirecNode == null)
                {
                    state_card.GlobalAnimId = -1;
                    return;
                }
                state_card.GlobalAnimId = _DirecNode.animId;
                state_card.isNegativeSign = _DirecNode.isNegativeSign;
            }

            var _PickedAnimBias = picked_spot.RandomlyPickOneUsableBias();
            state_card.MyAnimBias = _PickedAnimBias;
        }

        /// <summary>
        /// True when any distinct animation ID in direcNodes has at least one item to remove when
        /// that animation starts, as reported by NpcGlobalManagerV2.
        /// </summary>
        public bool CheckIfWillCauseItemConsumption()
        {
            var _AnimIdList = this.GetAllPossibleAnimIdsInThisAnimPiece();
            foreach (var _EachAnim in _AnimIdList)
            {
                if (NpcGlobalManagerV2.Instance.FindItemsTobeRemovedWhenGivenAnimIsActivated(_EachAnim).Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
        // 2022.1.2 update: collects a list of possible anim id in this current anim piece,
        //      in order to check if any of them will cause item-consumption
        #region Anim-update related
        private List<int> GetAllPossibleAnimIdsInThisAnimPiece()
        {
            // Keeps first-seen order and drops duplicate IDs; nodes with IDs 5, 7, 5, 7 give [5,
            // 7].
            var _Res = new List<int>();
            foreach (var _Node in direcNodes)
            {
                var _AnimId = _Node.animId;
                if (_Res.Contains(_AnimId) == false)
                {
                    _Res.Add(_AnimId);
                }
            }
            return _Res;
        }
        // robust way of getting outfit/anim id given the locally defined direction (utilize the info provided at 
        //  this scriptable-object)
        private DirecNode FindDirecNode(DirecNode.DirecMode attempt_direc)
        {
            // Returns the first node for the direction; a direction with no node logs an error and
            // returns null, which the callers here turn into GlobalAnimId -1.
            foreach (var _Node in direcNodes)
            {
                if (_Node.facingDirec == attempt_direc)
                {
                    return _Node;
                }
            }
            Debug.LogError("anim-piece " + this.name + " does not support direc: " + attempt_direc);
            return null;
        }
        #endregion
    }
}
