/*
 * Represents one piece of furniture on a tile grid: it remembers the origin tile it stands on,
 * writes itself into every grid tile covered by its logic-tile footprint, and can carry other
 * objects on its own carrier tile set, forming parent/child chains linked by carryingMovObjList
 * and CarriedByMovObj. CheckIfICanBePlacedOnto tests a spot while briefly releasing its own tiles,
 * and AttemptToPlaceMyselfOnto clears the old occupation, claims the new tiles, moves and re-links
 * the carrier. Rotation, retrieval, sorting and carry-layer updates recurse down the child list.
 * Clicks and holds from the display controller are forwarded to ObjectMoveManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using InventoryRelated;
using System;


namespace CustomDecorationRelated
{
    public class ObjectMovable:MonoBehaviour
    {

        /// <summary>
        /// Its flags (wall, floor, laptop) select the appearance, sorting and retrieval branches
        /// below.
        /// </summary>
        [SerializeField] private Item linkedItem;
        public Item LinkedItem { get { return linkedItem; } }

        [SerializeField] private Transform transUiRefPos;

        [SerializeField] private ObjMovableDisplayCtrl myDisplayCtrl;
        [SerializeField] private ObjMovableHighlightCtrl highlightTopCtrl;
        [SerializeField] private ObjMovableHighlightCtrl highlightBottomCtrl;

        /// <summary>
        /// Footprint in local tile coordinates; adding the origin tile's TileCoord gives the grid
        /// tiles the object covers.
        /// </summary>
        [SerializeField] private LogicTileSetCtrl myLogicTileSetCtrl;

        /// Other components
        [SerializeField] private TileSetHolder myCarryingTileSet;
        public TileSetHolder MyCarryingTileSet { get { return myCarryingTileSet; } }

        /// <summary>
        /// Lets Init run once whether Start or an external caller reaches it first.
        /// </summary>
        private bool isStarted = false;

        private void Awake()
        {
            // Subscribed in Awake, so clicks and holds are forwarded even before Start.
            myDisplayCtrl.onValidClickHandler += OnValidClick;
            myDisplayCtrl.onValidHoldHandler += OnValidHold;
        }

        void Start()
        {
            Init();
            SetEnableHighlighter(false);
        }

        public void Init()
        {
            if (isStarted)
            {
                return;
            }


            // The subscene is found from this transform's place in the hierarchy.
            MySubsceneId = MainManager.Instance.FindSubsceneIdOfTheSpecifiedTrans(transform);

            myDisplayCtrl.Initialize(this);
            myLogicTileSetCtrl.Init_FindFieldEdge(name);
            // Only carrier furniture has a tile set, hence the null-conditional.
            myCarryingTileSet?.InitAsCarrierTileSet(this);

            isStarted = true;
        }

        private void OnDestroy()
        {
            // Drops all rotation subscribers.
            onClockwiseRotateHandler = null;
        }

        /// <summary>
        /// Origin tile of the footprint; null before first placement and while a carried child is
        /// mid-rotation.
        /// </summary>
        private TileContainer curPosTile;

        private void SetCurPosTile(TileContainer attempt_tile)
        {
            // The previous tile is kept for GetMyCarrierListHierarchy(true) and sort removal.
            PrePosTile = CurPosTile;
            curPosTile = attempt_tile;
            OnCurPosTileChange();
        }

        public TileContainer CurPosTile { get { return curPosTile; } }

        public TileContainer PrePosTile {get; private set; }

        private void OnCurPosTileChange()
        {
            // A null tile, as set during child rotation, skips sorting and appearance updates.
            if (CurPosTile == null)
            {
                return;
            }

            int new_sort_order = CurPosTile.MySetHolder.GetSortingOrderForMovObjBasedOnMyTileType(this);
            myDisplayCtrl.SetMySortingOrder(new_sort_order, "Scene", true);

            if (LinkedItem.IsWallFurniture)
            {
                myDisplayCtrl.UpdateAppearanceForWallFurnitureWhenCurTileChanged(CurPosTile);
            }

            // Computed here with the old carrier link; PlaceMyselfOntoTile recomputes it after
            // re-linking.
            UpdateCarryLayerOrderOfMyselfAndAllMyChildren();

        }

        public int MyCarryLayerOrder { get; private set; } = 0;
        public void UpdateCarryLayerOrderOfMyselfAndAllMyChildren()
        {
            // Counts carrier hops to an object with no carrier. Example: a laptop on a bed on a
            // rug gets 2, the bed 1, the rug 0.
            int carry_layer_counter = 0;
            ObjectMovable obj_in_chain = this;
            while (true)
            {
                if (obj_in_chain.IsOnFloor)
                {
                    break;
                }
                else
                {
                    obj_in_chain = obj_in_chain.CarriedByMovObj;
                    carry_layer_counter += 1;
                }
            }

            MyCarryLayerOrder = carry_layer_counter;

            // Children sit one hop higher, so the whole subtree is refreshed.
            foreach (ObjectMovable _child in carryingMovObjList)
            {
                _child.UpdateCarryLayerOrderOfMyselfAndAllMyChildren();
            }
        }



        private void PrePlaceMyslefOntoTile(TileContainer target_tile)
        {
        }

        /// <summary>
        /// does not attempt to occupy the tile! just move the object to the corresponding world pos of the tile!
        /// </summary>
        public void VisuallyMoveTo(Vector3 target_pos, bool highlighter_on, bool has_attempt_tile = true, bool is_above_ui = false)
        {
            // Sorting is only reset here when dragging with no target tile; with a tile it was set
            // when the tile changed.
            SetPos(target_pos);
            SetEnableHighlighter(highlighter_on);

            if (!has_attempt_tile)
            {
                SetSortingProperties(null, is_above_ui);
            }

            // Carried objects are pulled along so they stay on their carrier tiles while it is
            // dragged.
            UpdateMyCarryingMovObjWhenIamMoved();
        }

        /// <summary>
        /// VisuallyMoveTo is called during dragging. If myslf is a mov obj carrier, call this to visually update the pos of carrried MOV OBj
        /// </summary>
        private void UpdateMyCarryingMovObjWhenIamMoved()
        {
            foreach (ObjectMovable mov_obj in carryingMovObjList)
            {
                mov_obj.UpdateMyPosAsMyCarrierMoved();
            }
        }

        /// <summary>
        /// when myself is being carried by a mov obj, call this to update my local pos within the carrier tile, and also its children
        /// </summary>
        private void UpdateMyPosAsMyCarrierMoved()
        {
            // Snaps to the current world position of its own tile in the carrier's tile set and
            // re-sorts from that tile.
            SetPos(CurPosTile.transform.position);
            SetEnableHighlighter(false);
            SetSortingProperties(CurPosTile);
            // Recurses so a whole stack follows one drag.
            UpdateMyCarryingMovObjWhenIamMoved();
        }

        public void SetMyOccupationState(bool attempt_to_place, TileContainer focused_tile = null)
        {
            // Claiming uses the focused tile and releasing uses the current one. Example: a logic
            // tile at local (1,0) on focus (3,2) writes grid tile (4,2).
            TileContainer tiles_to_handle = attempt_to_place ? focused_tile : CurPosTile;
            TileSetHolder tile_set_holder = tiles_to_handle.MySetHolder;
            List<LogicTile> all_logic_tiles = myLogicTileSetCtrl.GetAllLogicTiles();
            foreach (LogicTile _logic_tile in all_logic_tiles)
            {
                Vector2Int local_coord_tobe_modified = _logic_tile.GetCurLocalTileCoord();
                Vector2Int global_coord_target_tile = local_coord_tobe_modified + tiles_to_handle.TileCoord;
                TileContainer tile_container = tile_set_holder.GetTileByTileCoord(global_coord_target_tile, true);
                if (tile_container == null)
                {
                    // A missing tile is logged and skipped; the rest of the footprint is still
                    // written.
                    UnityEngine.Debug.LogError("no tile for " + global_coord_target_tile + " in holder " + tile_set_holder.name + ", " + local_coord_tobe_modified + " in obj " + name + " when setting is-occupied to " + attempt_to_place);
                }
                else
                {
                    // Occupancy is just the tile's CarryingMovObj reference: this object, or null.
                    tile_container.CarryingMovObj = attempt_to_place ? this : null;
                }
            }
        }

        /// <summary>
        /// Raised after every clockwise turn, from both AttemptToInitMyselfOn and
        /// ClockwiseRotateMyselfAndAllMyChildren.
        /// </summary>
        public System.EventHandler onClockwiseRotateHandler;

        public bool CheckIfICanBePlacedOnto(TileContainer focused_tile, bool check_pre_rotate = false)
        {
            // Own tiles are released first so overlap with the current footprint is not counted as
            // occupied, for example when shifting by one tile or rotating in place.
            bool has_a_stand = CurPosTile != null;
            if (has_a_stand)
            {
                SetMyOccupationState(false);
            }

            bool is_placable = 
                CheckIfCanBePlaced_AfterRemovingMyOccupation(focused_tile, check_pre_rotate);

            if (has_a_stand)
            {
                // Re-claims the same tiles, leaving the grid as it was.
                SetMyOccupationState(true, CurPosTile);
            }

            return is_placable;
        }

        /// <summary>
        /// Each footprint tile must be inside the holder, unoccupied and of a carrier grid type
        /// that accepts it; the first failure returns false. With check_pre_rotate the
        /// post-rotation local coordinates are tested.
        /// </summary>
        private bool CheckIfCanBePlaced_AfterRemovingMyOccupation(TileContainer focused_tile, bool check_pre_rotate)
        {

            List<LogicTile> obj_logic_tiles = myLogicTileSetCtrl.GetAllLogicTiles();
            TileSetHolder tile_set_holder = focused_tile.MySetHolder;

            foreach (LogicTile _logic_tile in obj_logic_tiles)
            {
                Vector2Int local_coord_tobe_placed = check_pre_rotate ? 
                    _logic_tile.GetLocalTileCoordIfRotatedClockwise() 
                    : _logic_tile.GetCurLocalTileCoord();

                Vector2Int target_tile_coordinate = local_coord_tobe_placed + focused_tile.TileCoord;
                TileContainer tile_container = tile_set_holder.GetTileByTileCoord(target_tile_coordinate, false);

                if (tile_container == null) ///unity's override "==" on UnityEngine.Object can capture a null-reference-pointer, and return true as if it is null!
                {
                    Debug.Log("placable check failed. reason: out of bound at " + target_tile_coordinate + " of " + tile_set_holder.name 
                        + ", local " + local_coord_tobe_placed 
                        + " of cur-obj " + name);
                    return false;
                }

                if (tile_container.IsOccupied)
                {
                    Debug.Log("placable check failed. reason: tile global " + target_tile_coordinate + " is already occupied by " + tile_container.CarryingMovObj.name 
                        + ", local " + local_coord_tobe_placed 
                        + " of cur-obj " + name);
                    return false;
                }

                // Whether a grid type may stand on another is decided by ObjectMoveManager.
                CarryGridType test_grid_type = _logic_tile.carryGridType;
                CarryGridType carrier_type = tile_set_holder.GetCarryGridTypeBasedOnTileCoord(target_tile_coordinate);
                if (!ObjectMoveManager.Instance.CheckIfTestGridTypeCanBeCarriedByCarrierGridType(test_grid_type, carrier_type))
                {
                    Debug.Log("placable check failed. reason: carrier type (" + carrier_type + ") cant carry test type (" + test_grid_type + ") at " + target_tile_coordinate + " of holder " + tile_set_holder.name 
                        + ", " + local_coord_tobe_placed 
                        + " of cur-obj " + name);
                    return false;
                }

            }

            // An empty footprint passes.
            return true;
        }

        /// <summary>
        /// Order: set tile (re-sorts), move, detach from the old carrier, attach to the new one if
        /// the tile belongs to a carrier tile set, then recompute the carry layer with the new
        /// link.
        /// </summary>
        private void PlaceMyselfOntoTile(TileContainer target_tile, bool highlighter_on)
        {
            SetCurPosTile(target_tile);
            VisuallyMoveTo(target_tile.transform.position, highlighter_on);
            CheckAndRemoveMyselfFromCurCarrier();
            if (target_tile.IsCarrierTile)
            {
                target_tile.MyCarrierMovObj.AddOneMovObjToMyCarryList(this);
                CarriedByMovObj = target_tile.MyCarrierMovObj;
            }
            UpdateCarryLayerOrderOfMyselfAndAllMyChildren();
        }

        public void AttemptToPlaceMyselfOnto(TileContainer target_tile, bool highlighter_on = true, 
            bool use_pre_tile_for_sort_removal = true, bool need_to_update_sort_order = true)
        {
            if (target_tile == null)
            {
                Debug.LogError("attempt to place " + name + " onto null-tile");
            }

            if (CurPosTile != null) // false if called by Awake
            {
                SetMyOccupationState(false);
            }

            // No placeability test happens here; tiles already held by another object are
            // overwritten. CheckIfICanBePlacedOnto is the separate test.
            SetMyOccupationState(true, target_tile);

            PlaceMyselfOntoTile(target_tile, highlighter_on);

            // Only floor furniture is kept in the sorting manager's list.
            if (need_to_update_sort_order && linkedItem.IsFloorFurniture)
            {
                ObjMovSortingManager.Instance.UpdateSortingOrder(this, use_pre_tile_for_sort_removal, true, true);
            }
        }

        public void AttemptToInitMyselfOn(TileContainer target_tile, Vector2Int direc)
        {
            // Each loop turns display, footprint and subscribers one step clockwise. The check
            // fires after the fifth turn, so an unreachable direction stops after at most five
            // turns.
            int safty = 0;
            while(FacingDirec != direc)
            {
                myDisplayCtrl.ClockwiseRotateFacingDirec();
                myLogicTileSetCtrl.OnClockwiseRotate();
                onClockwiseRotateHandler?.Invoke(this, EventArgs.Empty);
                safty += 1;
                if (safty > 4)
                {
                    Debug.LogError("cannot rotate to desired direc:" + direc + ", cur-direc:" + FacingDirec);
                    break;
                }
            }
            // Initial placement runs with the highlighter off.
            AttemptToPlaceMyselfOnto(target_tile, false);
        }

        private bool CheckIfObjCanBeRoatedClockwise()
        {
            // Tests the same origin tile using post-rotation footprint coordinates.
            return CheckIfICanBePlacedOnto(CurPosTile, true);
        }

        public void AttemptToRotateMyself()
        {
            if (CurPosTile == null)
            {
                Debug.LogError("cur-obj does not have a tile yet.");
            }
            else if (CheckIfObjCanBeRoatedClockwise())
            {
                ClockwiseRotateMyselfAndAllMyChildren();
                Debug.Log("obj rotate completed");
            }

            // Played whether the turn succeeded, was blocked or had no tile.
            PlayDuang();
        }

        /// <summary>
        /// Each child's position is kept relative to the carrier logic tile it stood on. Children
        /// are lifted, this object turns, and then each child turns recursively and is placed so
        /// that its old origin logic tile lands on that same carrier logic tile. Only the root
        /// (is_parent) releases and re-claims its own tiles and updates sorting.
        /// </summary>
        public void ClockwiseRotateMyselfAndAllMyChildren(bool is_parent = true)
        {
            List<LogicTile> children_cur_logic_tiles = new List<LogicTile>();
            List<ObjectMovable> child_obj_in_loop = new List<ObjectMovable>();

            for (int i = 0; i < carryingMovObjList.Count; i++)
            {
                ObjectMovable _child = carryingMovObjList[i];
                Vector2Int child_cur_local_coord = _child.CurPosTile.TileCoord;
                // The child's tile coordinate in this carrier's tile set is used to find this
                // object's logic tile at that coordinate.
                LogicTile child_cur_logic_tile = myLogicTileSetCtrl.FindLogicTileWithTileCoord(child_cur_local_coord);
                
                children_cur_logic_tiles.Add(child_cur_logic_tile);
                // Children release their tiles here, so their own recursive call does not release
                // them again.
                _child.SetMyOccupationState(false);
                child_obj_in_loop.Add(_child);
            }

            if (is_parent)
            {
                SetMyOccupationState(false);
            }
            myDisplayCtrl.ClockwiseRotateFacingDirec();
            myLogicTileSetCtrl.OnClockwiseRotate();
            onClockwiseRotateHandler?.Invoke(this, EventArgs.Empty);
            if (is_parent)
            {
                SetMyOccupationState(true, CurPosTile);
            }
            else
            {
                // A child's tile is cleared, so the later AttemptToPlaceMyselfOnto finds no old
                // occupation to release.
                SetCurPosTile(null);
            }

            for (int i = 0; i < child_obj_in_loop.Count; i++)
            {
                ObjectMovable _child = child_obj_in_loop[i];
                // Holder and origin logic tile are read before the recursive call nulls the
                // child's CurPosTile.
                TileSetHolder child_target_parent_holder = _child.CurPosTile.MySetHolder;
                LogicTile child_cur_logic_tile = _child.FindLogicTileWithTileCoord(Vector2Int.zero);
                _child.ClockwiseRotateMyselfAndAllMyChildren(false);

                Vector2Int child_cur_cell_coord = child_cur_logic_tile.GetCurLocalTileCoord();
                Vector2Int child_pre_cell_coord = children_cur_logic_tiles[i].GetCurLocalTileCoord();
                // Example: if the carrier logic tile is now at (2,1) and the child's origin logic
                // tile has moved to (0,1), the child's new origin is (1,1).
                Vector2Int child_new_cell_coord = child_pre_cell_coord - child_cur_cell_coord;

                TileContainer child_target_parent_tile = child_target_parent_holder.GetTileByTileCoord(child_new_cell_coord);
                if (child_target_parent_tile == null)
                {
                    Debug.LogError("cant find tile of " + child_new_cell_coord + "in " + name + " for child "+ _child.name +", A-after" + child_pre_cell_coord + ", delta" + child_cur_cell_coord);
                }
                else
                {
                    Debug.Log("child " + _child.name + " delta:" +child_cur_cell_coord + ", new origin in parent coord " + child_new_cell_coord);
                    // No highlight, no pre-tile sort removal and no per-child sort update; the
                    // root re-sorts once at the end.
                    _child.AttemptToPlaceMyselfOnto(child_target_parent_tile, false, false, false);
                }
            }

            // Carrier grid visibility is refreshed after the footprint changes.
            myCarryingTileSet?.CheckAndSetEnableMyGrid();
            if (is_parent)
            {
                UpdateSortOrderForAllMyChildren(); // call after all children are rotated, since it calculate global sort order of child
                ObjMovSortingManager.Instance.UpdateSortingOrder(this, false, false, true);
            }

        }


        public void UpdateSortOrderForAllMyChildren()
        {
            // Recursion covers every descendant, not just direct children.
            for (int i = 0; i < carryingMovObjList.Count; i++)
            {
                ObjectMovable _child = carryingMovObjList[i];
                if (i == 0) //we just need to add the FIRST child, the others will be updated as their parent is added one by one
                {
                    ObjMovSortingManager.Instance.UpdateSortingOrder(_child, false, false, false);
                }
                _child.UpdateSortOrderForAllMyChildren();
            }
        }

        /// <summary>
        /// Read by carried laptops to skip carriers that are themselves leaving.
        /// </summary>
        public bool IsBeingRetrieved { get; private set; }

        public void AttemptToRetrieveMyself()
        {
            if (CurPosTile != null) // false if called by Awake
            {
                SetMyOccupationState(false);
            }
            
            // A laptop is not returned to inventory; its released tiles are re-claimed at the
            // relocated spot.
            if (linkedItem.IsLaptop)
            {
                RelocateIfIamLaptop();
                return;
            }

            IsBeingRetrieved = true;
            // call back my carrier

            if (carryingMovObjList.Count > 0)
            {
                // A copy is iterated because each child's retrieval removes it from
                // carryingMovObjList, which would break a foreach over the live list.
                List<ObjectMovable> children_copy = new List<ObjectMovable>();
                foreach (ObjectMovable _child in carryingMovObjList)
                {
                    children_copy.Add(_child);
                }

                foreach (ObjectMovable _child in children_copy)
                {
                    _child.AttemptToRetrieveMyself();
                }
            }

            if (linkedItem.IsFloorFurniture)
            {
                ObjMovSortingManager.Instance.RemoveOneMovObjFromSortList(this, false);
            }
            CheckAndRemoveMyselfFromCurCarrier();
            // The item goes back to the inventory and the scene list before the GameObject is
            // destroyed.
            PlayerDataManager.Instance.AddOneItemToInventory(LinkedItem);
            HomeDecoManager.Instance.RemoveOneMovObjFromAtSceneList(this);


            Destroy(gameObject);
        }

        /// <summary>
        /// Climbs past carriers that are being retrieved. Example: a bed being retrieved carries a
        /// mat carrying this laptop, and the bed stands on a rug. The mat's carrier (the bed) is
        /// retrieving, so the loop moves to the bed; the rug is not, so the laptop takes the bed's
        /// now-free origin tile on the rug. With only the mat retrieved, the laptop takes the mat's
        /// tile.
        /// </summary>
        private void RelocateIfIamLaptop()
        {
            ObjectMovable laptop_carrier = CarriedByMovObj;
            if (laptop_carrier == null)
            {
                Debug.LogError("laptop's carrier cannot be null. obj:" + name);
                return;
            }

            ObjectMovable laptop_carrier_carrier = laptop_carrier.CarriedByMovObj;

            bool may_be_an_error = false;
            // the carrier could be bedterm: mat (*obj to be deleted), bed (obj to be deleted), rug (the intended one)
            if (laptop_carrier_carrier != null && laptop_carrier_carrier.IsBeingRetrieved)
            {
                may_be_an_error = true;
                
            }

            while (may_be_an_error)
            {
                laptop_carrier = laptop_carrier_carrier;
                laptop_carrier_carrier = laptop_carrier.CarriedByMovObj;

                may_be_an_error = false;
                if (laptop_carrier_carrier != null && laptop_carrier_carrier.IsBeingRetrieved)
                {
                    may_be_an_error = true;
                }
            }

            TileContainer new_host = laptop_carrier.CurPosTile;
            AttemptToPlaceMyselfOnto(new_host, false);
        }

        private void SetPos(Vector3 attempt_pos)
        {
            Vector3 new_pos = attempt_pos;
            // World z is forced to 0 whatever is passed; depth comes from sorting and height bias.
            new_pos.z = 0;
            transform.position = new_pos;
        }

        public void PlayDuang()
        {
            myDisplayCtrl.PlayDuangOnce();
        }

        // Highlighter onoff --------

        public void SetEnableHighlighter(bool tobe_enable)
        {
            highlightTopCtrl.SetEnableHighlighter(tobe_enable);
            highlightBottomCtrl.SetEnableHighlighter(tobe_enable);
        }

        // getter -------------------

        public Vector2Int FacingDirec { get { return myDisplayCtrl.FacingDirec; } }

        // Object related -----------

        public Vector3 GetPosForAtSceneUIButton()
        {
            return transUiRefPos.position;
        }

        public int MyGlobalId { get; set; } = -1;
        public int MySubsceneId { get; set; } = -1;

        private void OnValidClick(object sender, EventArgs e)
        {
            ObjectMoveManager.Instance.OnOneObjectAtSceneIsSelected(this);
        }

        private void OnValidHold(object sender, EventArgs e)
        {
            ObjectMoveManager.Instance.OnOneObjectAtSceneStationaryHold(this);
        }

        /// <summary>
        /// Three cases: no tile and not above UI gives the fixed Scene order 900; above UI gives
        /// 1000 on UI_ScreenSpace even if a tile is given; otherwise the tile's holder picks the
        /// order.
        /// </summary>
        public void SetSortingProperties(TileContainer attempt_tile, bool is_above_ui_layer = false)
        {
            if (attempt_tile == null && !is_above_ui_layer)
            {
                myDisplayCtrl.SetMySortingOrder(900, "Scene", false);
                return;
            }

            if (is_above_ui_layer)
            {
                myDisplayCtrl.SetMySortingOrder(1000, "UI_ScreenSpace", false);
                return;
            }


            int new_sort_order = attempt_tile.MySetHolder.GetSortingOrderForMovObjBasedOnMyTileType(this);
            myDisplayCtrl.SetMySortingOrder(new_sort_order, "Scene", false);
        }

        public int CurSortingOrder {
            get { return myDisplayCtrl.CurSortingOrder;}
        }

        public int IndexInCurSortingPlane { get; set; } = -1;

        public int CarryingMovObjCount { get { return carryingMovObjList.Count; } }

        /// <summary>
        /// Null means the object stands on the floor (IsOnFloor).
        /// </summary>
        public ObjectMovable CarriedByMovObj { get; set; } = null;

        /// <summary>
        /// Direct children only; TotalNumberOfMyChildren counts the whole subtree.
        /// </summary>
        private List<ObjectMovable> carryingMovObjList = new List<ObjectMovable>();

        public void AddOneMovObjToMyCarryList(ObjectMovable mov_obj)
        {
            // Only self-carrying is rejected; duplicates are not checked.
            if (mov_obj == this)
            {
                Debug.LogError("cannot carry myself");
                return;
            }
            carryingMovObjList.Add(mov_obj);
            mov_obj.CarriedByMovObj = this;
        }

        public void RemoveOneMovObjFromMyCarryList(ObjectMovable mov_obj)
        {
            // A missing child is logged, but its CarriedByMovObj is still cleared.
            if (!carryingMovObjList.Contains(mov_obj))
            {
                Debug.LogError("trying to remove " + mov_obj.name + " from " + name + " but does not have it.");
            }
            carryingMovObjList.Remove(mov_obj);
            mov_obj.CarriedByMovObj = null;
        }

        private void CheckAndRemoveMyselfFromCurCarrier()
        {
            if (CarriedByMovObj != null)
            {
                CarriedByMovObj.RemoveOneMovObjFromMyCarryList(this);
                CarriedByMovObj = null;
            }
        }

        public void SetZvalue(float desired_z_value)
        {
            myDisplayCtrl.SetHeightBias(desired_z_value);
            // The carried tile set is biased 0.01 above the object itself.
            myCarryingTileSet?.SetMyHeightBias(desired_z_value + 0.01f);
            UpdateUpperPartHeight(desired_z_value);
        }

        private void SetHeightBiasIfDesiredToPlaceOn(TileContainer target_tile)
        {

        }

        private void UpdateUpperPartHeight(float parent_z_value = 0)
        {
            // Example: z 2 with 3 descendants gives an upper-part bias of 5.9. This only applies
            // with an upper part and a carrier tile set.
            if (myDisplayCtrl.HasUpperPartCurrently && myCarryingTileSet != null)
            {
                int count_of_my_involved_obj = TotalNumberOfMyChildren;
                myDisplayCtrl.UpdateUpperPartHeightBias(parent_z_value + count_of_my_involved_obj + 0.9f);
            }
        }

        public int TotalNumberOfMyChildren
        {
            get
            {
                if (CarryingMovObjCount == 0)
                {
                    return 0;
                }

                // Example: two direct children, one of which carries one object, gives 2 + 1 = 3.
                int target_count = CarryingMovObjCount;
                foreach(ObjectMovable child in carryingMovObjList)
                {
                    target_count += child.TotalNumberOfMyChildren;
                }

                return target_count;
            }
        }
        

        /// <summary>
        /// distance between obj's transform and sprite renderer's pivot y
        /// </summary>
        public float LocalOrignToGraphicCenterBiasInY { get { return myDisplayCtrl.LocalOrignToGraphicCenterBiasInY; } }

        public float CurZvalue { get { return myDisplayCtrl.CurHeightBias; } }

        public int FieldMaxX { get { return myLogicTileSetCtrl.FieldMaxX; } }
        public int FieldMaxY { get { return myLogicTileSetCtrl.FieldMaxY; } }

        public LogicTile FindLogicTileWithTileCoord(Vector2Int tile_coord)
        {
            return myLogicTileSetCtrl.FindLogicTileWithTileCoord(tile_coord);
        }

        public bool IsOnFloor
        {
            get { return CarriedByMovObj == null; }
        }

        public int[] MyInteractModuleStates { get { return myDisplayCtrl.MyInteractModuleStates; } }

        public void LoadInteractModuleStates(int[] saved_states)
        {
            myDisplayCtrl.LoadInteractModuleStates(saved_states);
        }

        public void GetDefaultEndCtrlDataForGoodsAtScene(out Vector2[] collider_points, out Transform trans_sprite, out float bias_y)
        {
            myDisplayCtrl.GetDefaultEndCtrlData(out collider_points, out trans_sprite);

            bias_y = 0f;

            if(linkedItem.IsWallFurniture == true)
            {
                // The field edge is recomputed before FieldMaxY is read.
                myLogicTileSetCtrl.Init_FindFieldEdge(name);
                int local_max_y = myLogicTileSetCtrl.FieldMaxY;
                // Example: FieldMaxY 2 gives 3 times the factor; non-wall items keep 0.
                bias_y = (local_max_y + 1f) * 0.1397543f;
            }
        }

        public void SetOccupiedByNpcAnim(bool is_occupied)
        {
            myDisplayCtrl.SetOccupiedByNpcAnim(is_occupied);
        }

        public void SetInteractModuleState(int value, int idx)
        {
            myDisplayCtrl.SetInteractModuleState(value, idx);
        }

        public bool CheckIfContainsSubItem(int sub_furniture_item_id)
        {
            int[] sub_furniture_states = MyInteractModuleStates;
            if (sub_furniture_states == null)
            {
                return false;
            }

            // Slot 0 is skipped and slots from index 1 are compared. An empty slot (-1) counts as
            // the none option id, so asking for that id matches empty slots. Example: [x, 5, -1]
            // contains 5.
            for (int i = 0; i < sub_furniture_states.Length - 1; i++)
            { 
                int cur_state = sub_furniture_states[i + 1];
                if (cur_state == -1)
                {
                    cur_state = ItemPoolManager.Instance.ItemNoneOptionId;
                }

                if (cur_state == sub_furniture_item_id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts with this object and adds each carrier up the chain of carrier tiles. Example: a
        /// laptop on a bed on the floor gives [laptop, bed]. With no tile the list holds only this
        /// object.
        /// </summary>
        public List<ObjectMovable> GetMyCarrierListHierarchy(bool use_pre_tile = false)
        {
            List<ObjectMovable> rtn = new List<ObjectMovable>();
            rtn.Add(this);

            TileContainer my_tile = use_pre_tile ? PrePosTile : CurPosTile;

            if (my_tile == null)
            {
                return rtn;
            }

            while (my_tile.IsCarrierTile)
            {
                ObjectMovable carrier = my_tile.MyCarrierMovObj;
                Debug.Log("adding carrier: " + carrier.name + ", cur-tile is null?" + (carrier.CurPosTile == null));
                rtn.Add(carrier);
                my_tile = carrier.CurPosTile;
            }

            return rtn;
        }

        private List<Vector2Int> GetMyAugmentedFarEdgeGlobalTileCoords()
        {
            Vector2Int cur_tile_coord = CurPosTile.TileCoord;
            // If TileUtilities.IsOnAxisX(FacingDirec) is false, FieldMaxX and FieldMaxY are
            // swapped to match the rotated footprint.
            bool not_on_axis_x = !TileUtilities.IsOnAxisX(FacingDirec);
            int max_x = not_on_axis_x ? FieldMaxY : FieldMaxX;
            int max_y = not_on_axis_x ? FieldMaxX : FieldMaxY;
            return TileUtilities.GetAugmentedEdgeForArea(cur_tile_coord, max_x, max_y);
        }

        public List<ObjectMovable> FindAllObjsBehindMe()
        {
            // Needs a current tile; CurPosTile must not be null.
            TileSetHolder tile_set_holder = CurPosTile.MySetHolder;
            return TileUtilities.FindAllObjsBehindSpecifiedArea(GetMyAugmentedFarEdgeGlobalTileCoords(), tile_set_holder, this);
        }
    }
}
