/*
 * Represents one slot of a decoration grid: it holds its coordinate, its owning TileSetHolder and
 * the object resting on it. A holder with a carrier marks tiles that lie on top of another movable
 * object.
 */
using UnityEngine;

namespace CustomDecorationRelated {
    public class TileContainer : MonoBehaviour {
        [SerializeField] SpriteRenderer myGridSprite;
        public Vector2Int TileCoord { get; private set; }
        public TileSetHolder MySetHolder { get; private set; }
        ObjectMovable carryingMovObj;
        public ObjectMovable CarryingMovObj {
            get { return carryingMovObj; }
            set { carryingMovObj = value; }
        }
        public bool IsOccupied => CarryingMovObj != null;
        public bool IsCarrierTile => MySetHolder.MyCarrier != null;
        public ObjectMovable MyCarrierMovObj => MySetHolder.MyCarrier;
        public bool IsUsable { get; private set; } = true;
        public bool IsGridDisplayOn { get; private set; }
        public void SetEnableGridDisplay(bool is_enable) {
            IsGridDisplayOn=is_enable;
            // The grid sprite shows only when display is on and the tile is empty. It updates only
            // when this method is called, so call it again after occupancy changes.
            myGridSprite.gameObject.SetActive(IsGridDisplayOn && !IsOccupied);
        }

        /// <summary>
        /// Wall tiles read MySetHolder, so AssignTileSetHolder must run first.
        /// </summary>
        public void CalculateTileCoord(Vector3 grid_origin, bool is_wall_tile =false) {
            if(!is_wall_tile) {
                TileCoord=TileUtilities.CalculateHorizontalTileCoord(transform.position,grid_origin);
            } else {
                bool is_on_left_wall=MySetHolder.IsOnLeftWall;
                TileCoord = TileUtilities.CalculateVerticalTileCoord(transform.position, grid_origin, is_on_left_wall);
            }
        }

        public void AssignTileSetHolder(TileSetHolder holder) {
            this.MySetHolder=holder;
        }

        /// <summary>
        /// For carrier tiles this walks down the carrier chain to the object on the floor and
        /// returns that floor tile's set id. For example, a cup on a table on the floor yields the
        /// table's floor tile set id.
        /// </summary>
        public int StaticTileSetIndex {
            get {
                if(!IsCarrierTile) return MySetHolder.MyGlobalId;
                ObjectMovable work=MyCarrierMovObj;
                while(!work.IsOnFloor) {
                    work=work.CarriedByMovObj;
                }
                return work.CurPosTile.MySetHolder.MyGlobalId;
            }
        }

        public void SetIsUsable(bool is_usable) {
            this.IsUsable=is_usable;
        }
    }
}
