/*
 * Gathers the TileContainer children of one grid into a lookup keyed by tile coordinate, then
 * answers placement questions about that grid: which tile sits at a coordinate, whether a free
 * rectangle exists, and what sorting order and carry-grid type an object placed here gets. A grid
 * either stands alone and builds itself in Start, or belongs to a movable carrier and is built
 * when the carrier calls InitAsCarrierTileSet. Whether MyCarrier is set steers most branches
 * below. Grid visibility follows the ObjectMoveManager selection events, which are subscribed in
 * Start and removed in OnDestroy. MyTileSet stays null until Init runs, so queries need Init
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using InventoryRelated;
using UnityEngine.Rendering;

namespace CustomDecorationRelated
{ 
    public class TileSetHolder : MonoBehaviour
    {
        /// <summary>
        /// Stays -1 until Init asks MainManager for the subscene that contains this transform.
        /// </summary>
        public int MySubsceneId { get; private set; } = -1;

        /// <summary>
        /// Stays -1 until SetMyGlobalId is called.
        /// </summary>
        public int MyGlobalId { get; private set; } = -1;

        [SerializeField]
        [Tooltip("used for setting sorting order (non-carrier only)")]
        private TileFloorType mySetFloorType;

        [Tooltip("used for grid display. Grid will be shown only when obj of the matched type.")]
        [SerializeField] 
        ItemTypeTag myMatchedType;

        [Tooltip("this is only used for non-carrier, carrier-tile will specified inidividually.")]
        [SerializeField] 
        CarryGridType myCarryGridType;

        public bool IsFloorFurniture
        {
            get { return myMatchedType == ItemTypeTag.FloorFurniture; }
        }

        /// <summary>
        /// Only fetched in Init when MyCarrier is set and stays null for a stand-alone grid, so the
        /// members that delegate to it need a carrier grid.
        /// </summary>
        CarrierTileSetCtrl myTileSetCtrl;

        SortingGroup mySortingGroup;

        /// <summary>
        /// Maps each tile coordinate to its tile. Init fills it with Dictionary.Add, so two child
        /// tiles that compute the same coordinate make Init throw.
        /// </summary>
        Dictionary<Vector2Int, TileContainer> MyTileSet;

        public ObjectMovable MyCarrier { get; private set; }

        /// <summary>
        /// Sets the carrier before forcing Init, so Init takes its carrier branch and rebuilds the
        /// lookup even if it already ran.
        /// </summary>
        public void InitAsCarrierTileSet(ObjectMovable carrier)
        {
            MyCarrier = carrier;
            Init(force_init: true);
        }

        public bool IsStarted { get; private set; }

        void Init(bool force_init = false)
        {
            if (IsStarted && !force_init)
                return;

            // Passing true includes inactive children, so tiles hidden at start are still indexed
            // and can be switched on later.
            TileContainer[] tiles = GetComponentsInChildren<TileContainer>(true);

            MyTileSet = new Dictionary<Vector2Int, TileContainer>();

            // Wall-furniture grids compute their coordinates as a vertical edge, and every other
            // grid type as a horizontal floor.
            bool is_dealt_as_v_edge = (myMatchedType == ItemTypeTag.WallFurniture);

            //loop through our set of tiles to construct our dictionary of tilecoord - tile
            //variable is_dealt_as_v_edge will be used in calculating tile-coord.
            foreach (TileContainer tile in tiles)
            {
                // Each tile is linked back to this holder and gets its coordinate relative to this
                // transform's position. It starts with its grid display off and no carried object.
                tile.AssignTileSetHolder(this);
                tile.CalculateTileCoord(transform.position, is_dealt_as_v_edge);
                tile.SetEnableGridDisplay(false);
                tile.CarryingMovObj = null;
                MyTileSet.Add(tile.TileCoord, tile);
            }

            mySortingGroup = GetComponent<SortingGroup>();

            MySubsceneId = MainManager.Instance.FindSubsceneIdOfTheSpecifiedTrans(transform);

            if(MyCarrier != null)
            {
                // A carrier grid expects a CarrierTileSetCtrl on the same object, which decides
                // which of its tiles are logically valid.
                myTileSetCtrl = GetComponent<CarrierTileSetCtrl>();
                myTileSetCtrl.Init(MyCarrier, this);

                // The carrier and its grid are expected to share a subscene; a mismatch is only
                // logged and Init continues.
                if(MySubsceneId != MyCarrier.MySubsceneId)
                {
                    Debug.LogError("carrier scene-id:" + MyCarrier.MySubsceneId + " NOT equal to carrier-tile scene-id:" + MySubsceneId);
                }
            }

            IsStarted = true;
        }

        void Start()
        {
            // Selecting an object and moving it to a new tile both re-evaluate the grid, and
            // losing the selection hides it.
            ObjectMoveManager.Instance.onObjSelectedHandler += ShowGrid;
            ObjectMoveManager.Instance.onObjLostSelectionHandler += HideGrid;
            ObjectMoveManager.Instance.onObjMovedToNewTileHandler += ShowGrid;

            if (MyCarrier == null)
            {
                Init();
            }

            //a carrier tile set is initialized by its carrier instead
        }

        void OnDestroy()
        {
            ObjectMoveManager.Instance.onObjSelectedHandler -= ShowGrid;
            ObjectMoveManager.Instance.onObjLostSelectionHandler -= HideGrid;
            ObjectMoveManager.Instance.onObjMovedToNewTileHandler -= ShowGrid;
        }

        private void ShowGrid(object sender, System.EventArgs e)
        {
            // Inactive holders ignore selection events and keep their current tile state.
            if(!gameObject.activeInHierarchy)
                return;

            CheckAndSetEnableMyGrid();
        }

        private void HideGrid(object sender, System.EventArgs e)
        {
            if(!gameObject.activeInHierarchy)
                return;

            // The grid overlays go off but the tiles themselves are switched back on, so after
            // deselection the tiles stay active without their grid display.
            SetEnableAllMyGridDisplays(false);
            SetEnableMyValidTiles(true);
        }

        void SetEnableAllMyGridDisplays(bool is_enable)
        {
            foreach (KeyValuePair<Vector2Int, TileContainer> tile in MyTileSet)
            {
                tile.Value.SetEnableGridDisplay(is_enable);
            }
        }

        /// <summary>
        /// Controls the tile GameObjects, not the grid overlay. A stand-alone grid switches every
        /// tile. A carrier grid either hides all tiles or lets its controller enable only the tiles
        /// its logic tiles define.
        /// </summary>
        void SetEnableMyValidTiles(bool tobe_enable)
        {
            if(MyCarrier == null)
            {
                SetEnableAllMyTileSet(tobe_enable);
                return;
            }

            //for a carrier tile set:
            if(!tobe_enable) //hide all of the tiles under no-active situation
            {
                SetEnableAllMyTileSet(tobe_enable: false);
                return;
            }

            myTileSetCtrl.EnableTilesDefinedByLogicTiles();

            //show only the defined ones if tobe_enable is true
        }

        void SetEnableAllMyTileSet(bool tobe_enable)
        {
            foreach (KeyValuePair<Vector2Int, TileContainer> tile in MyTileSet)
            {
                tile.Value.gameObject.SetActive(tobe_enable);
            }
        }

        public TileContainer GetTileByTileCoord(Vector2Int tile_coord, bool include_inactive = false)
        {
            // A missing coordinate returns null instead of throwing, which lets callers probe
            // coordinates past the grid edge.
            if (!MyTileSet.ContainsKey(tile_coord))
            {
                return null;
            }

            MyTileSet.TryGetValue(tile_coord, out TileContainer found_tile);

            // By default a tile counts only if its GameObject is active and IsUsable is true;
            // include_inactive skips both checks.
            if (!include_inactive)
            { 
                if (!found_tile.gameObject.activeSelf)
                    return null;

                if (!found_tile.IsUsable)
                    return null;
            }

            return found_tile;
        }

        public void SetMyGlobalId(int holder_global_id)
        {
            MyGlobalId = holder_global_id;
        }

        public int GetSortingOrderForMovObjBasedOnMyTileType(ObjectMovable mov_obj = null)
        {
            // Worked example for a FirstFloor grid with base 200: no object gives 220, and floor
            // furniture on a stand-alone grid gives 220. Wall furniture gives 212 on a left wall
            // or 213 otherwise, a carpet gives 210, and any other type gives 220 with an error
            // logged.
            int set_base_order = TileUtilities.GetSortingOrderBasedOnTileFloorType(mySetFloorType);

            //return item as small as it could
            if (mov_obj == null)
            {
                return set_base_order + 20;
            }

            //for floor-furnitures placed ON the carrier, just simply renew with current carrier sorting order.
            if (mov_obj.LinkedItem.IsFloorFurniture) 
            {
                if (MyCarrier != null)
                    return MyCarrier.CurSortingOrder;

                return set_base_order + 20;
            }

            //for wall-furnitures attached TO the carrier, put them behind all floor-furnitures but above wallslot
            //wall-hanging mounted objects.
            //use buint-in method IsOnLeftWall
            if(mov_obj.LinkedItem.IsWallFurniture)
            {
                // IsOnLeftWall reads this holder's own rotation, so the offset depends on which
                // wall this grid faces.
                int order_shift = IsOnLeftWall ? 12 : 13;
                return set_base_order + order_shift;
            }

            //for carpets put them only above the base floor
            if(mov_obj.LinkedItem.IsCarpet)
            {
                return set_base_order + 10;
            }

            Debug.LogError("mov obj " + mov_obj.name + " type-tag not defined.");

            //for others just put them to the highest: i.e. +20 for tile-set.
            return set_base_order + 20;
        }

        /// <summary>
        /// Re-evaluates visibility against ObjectMoveManager.CurActiveObj. When the selected
        /// object's tags don't include myMatchedType nothing is changed here, so a grid already
        /// shown stays shown until a lost-selection event hides it.
        /// </summary>
        public void CheckAndSetEnableMyGrid()
        {
            //when carrier is lifted, hide all of my tiles

            ObjectMovable cur_obj = ObjectMoveManager.Instance.CurActiveObj;

            if (MyCarrier != null)
            {
                if (MyCarrier == cur_obj) //if selected obj is the carrier, rough hide its grid-tile. it will be shown when it's placed down
                {
                    SetEnableMyValidTiles(false);
                    return;
                }

                if (myTileSetCtrl.GetNumOfButtType() > 0) //if any buttplaced-obj is attached, rough hide its grid-tile
                {
                    SetEnableMyValidTiles(false);
                    return;
                }
            }

            if (cur_obj.LinkedItem.CheckIfMyTagsContain(myMatchedType))
            {
                if (MyCarrier != null)  
                {
                    mySortingGroup.sortingOrder = MyCarrier.CurSortingOrder; //if set as MyTileHolder.CurSortingOrder, wall-furnitures cannot be in the correct order
                }


                // Overlays are switched on before tile activation; for a carrier grid only its
                // logic-defined tiles become active.
                SetEnableAllMyGridDisplays(true);
                SetEnableMyValidTiles(true);
            }
        }

        //call me at starting, for an interior tileholder then show only the tiles listed in room origin.
        public void EnableTilesOnlyInProvidedList(List<Vector2Int> tile_coord_list)
        {
            // Each tile's coordinate is searched linearly in the list, and tiles that aren't
            // listed are deactivated, so an empty list hides every tile.
            foreach (KeyValuePair<Vector2Int, TileContainer> tile in MyTileSet)
            {
                Vector2Int my_tile_coord = tile.Key;
                bool to_be_enable = false;
                if(tile_coord_list.Contains(my_tile_coord))
                {
                    to_be_enable = true;
                }

                tile.Value.gameObject.SetActive(to_be_enable);
            }
        }

        public CarryGridType GetCarryGridTypeBasedOnTileCoord(Vector2Int tile_coord)
        {
            // A stand-alone grid has a single carry-grid type for all its tiles, so tile_coord is
            // not consulted.
            if(MyCarrier == null)
            {
                return myCarryGridType;
            }

            LogicTile target_tile = myTileSetCtrl.FindLogicTileWithTileCoord(tile_coord);

            // A coordinate with no logic tile yields NotAssigned.
            if (target_tile == null)
                return CarryGridType.NotAssigned;

            return target_tile.carryGridType;
        }

        public float MyLocalHeightBias
        {
            get
            {
                // Reads the local y offset relative to the parent; GetHeightBiasIfDesiredToPlaceOn
                // adds this value when placing onto a carrier tile.
                return transform.localPosition.y;
            }
        }

        public void SetMyHeightBias(float global_z_bias)
        {
            // Only world z changes, and x and y keep their current world position.
            Vector3 new_world_pos = transform.position;
            new_world_pos.z = global_z_bias;
            transform.position = new_world_pos;
        }

        public bool IsOnLeftWall
        {
            get
            {
                // eulerAngles.z lies in 0 to 360, so 90 counts as the left wall and 270 as the
                // right.
                return transform.eulerAngles.z < 180;
            }
        }

        public float MyLocalBiasInYwrtCarrierOrigin
        {
            get
            { 
                // Example: a local y of 1.5 and a local z of 0.5 give 1.0.
                return transform.localPosition.y - transform.localPosition.z;
            }
        }

        //this is for floor furnitureto decide whether or not its fits on this tile grid
        public bool CheckIfExistsAvailableFloorSpot(Vector2Int spot_size)
        {
            // Returns true at the first tile that can serve as the lower corner of a free
            // spot_size rectangle; an empty set gives false.
            foreach (KeyValuePair<Vector2Int, TileContainer> tile in MyTileSet)
            {
                Vector2Int tile_coord = tile.Key;
                if (CheckIfFloorSpotCanBePlacedOnto(tile_coord, spot_size))
                    return true;
            }

            return false;
        }

        public void FillInTilesAvailableForFloorSpot(List<TileContainer> tile_list, Vector2Int spot_size)
        {
            // Adds to the caller's list without clearing it, so one list can collect candidates
            // from several holders.
            foreach (KeyValuePair<Vector2Int, TileContainer> tile in MyTileSet)
            {
                Vector2Int tile_coord = tile.Key;
                if (CheckIfFloorSpotCanBePlacedOnto(tile_coord, spot_size))
                { 
                    tile_list.Add(tile.Value);
                }
            }
        }

        /// <summary>
        /// Delegates to the controller, which only carrier grids have.
        /// </summary>
        public int GetNumOfButtType()
        {
            return myTileSetCtrl.GetNumOfButtType();
        }

        public bool GetButtSpotPos(CarryGridType butt_type, out Vector2 butt_pos)
        {
            return myTileSetCtrl.GetButtSpotPos(butt_type, out butt_pos);
        }

        /// <summary>
        /// Treats tile_coord as the corner with the smallest x and y and checks the rectangle
        /// extending in +x and +y. For example, size (2,2) at (3,4) checks (3,4), (4,4), (3,5) and
        /// (4,5). Any missing, inactive, unusable or occupied tile rejects the spot. A size with a
        /// zero or negative component runs no checks and returns true.
        /// </summary>
        private bool CheckIfFloorSpotCanBePlacedOnto(Vector2Int tile_coord, Vector2Int spot_size)
        {
            int spot_size_x = spot_size.x;
            int spot_size_y = spot_size.y;

            for (int dx = 0; dx < spot_size_x; ++dx)
            {
                for (int dy = 0; dy < spot_size_y; ++dy)
                {
                    Vector2Int curtile_coord = tile_coord + new Vector2Int(dx, dy);

                    TileContainer t = GetTileByTileCoord(curtile_coord);

                    if (t == null)
                        return false;

                    if (t.IsOccupied)
                        return false;
                }
            }

            return true;
        }

        //for debugging
        public TileContainer GetTheFarthestTileFromMySet()
        {
            // Stand-alone grids have no controller, so they return null.
            if (myTileSetCtrl == null)
                return null;

            Vector2Int farthest_coord = myTileSetCtrl.GetFarthestCoordOfMyLogicSet();

            // Inactive tiles are included so that the farthest logic coordinate is found even
            // while hidden.
            return GetTileByTileCoord(farthest_coord, include_inactive: true);
        }
    }

}
