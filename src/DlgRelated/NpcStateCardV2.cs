/*
 * Serializable card that says where an NPC animation is placed in a subscene. It holds the NPC,
 * subscene and animation ids plus a spot reference, xGlobalId, whose meaning depends on the spot
 * type. Vector values are backed by separate int or float fields. GetMyAdjustedPos branches on the
 * spot type to build a world position: a static spot's position plus a bias, a floor tile offset
 * by the occupied field size, or a furniture anchor. The copy constructor relies on
 * CopyStateCardFrom.
 */
using System;
using UnityEngine;
using CustomDecorationRelated;


namespace DlgRelated
{
    [System.Serializable]
    public class NpcStateCardV2
    {
        public int NpcId;
        public int SubsceneId;
        public int GlobalAnimId;
        /// <summary>
        /// Id of a static anim spot, a static floor tile set or a movable furniture object,
        /// depending on MySpotType.
        /// </summary>
        public int xGlobalId;

        private int tileCoordX;
        private int tileCoordY;
        public Vector2Int MyTileCoord {
            get => new Vector2Int(this.tileCoordX, this.tileCoordY);
            set
            {
                this.tileCoordX = value.x;
                this.tileCoordY = value.y;
            }
        }

        private int fieldSizeX;
        private int fieldSizeY;
        public Vector2Int MyFieldSize
        {
            get => new Vector2Int(this.fieldSizeX, this.fieldSizeY);
            set
            {
                this.fieldSizeX = value.x;
                this.fieldSizeY = value.y;
            }
        }

        public byte MyButtSpotCode;
        /// <summary>
        /// Code 1 maps to Up_Butt_1 and code 2 to Up_Butt_2; any other code, including the default
        /// 0, gives NotAssigned.
        /// </summary>
        public CarryGridType MyButtSpotGridType
        {
            get
            {
                if(this.MyButtSpotCode==1)
                {
                    return CarryGridType.Up_Butt_1;
                }
                
                if(this.MyButtSpotCode==2)
                {
                    return CarryGridType.Up_Butt_2;
                }

                return (CarryGridType.NotAssigned);
            }
        }

        public bool isNegativeSign;

        private float animBiasX;
        private float animBiasY;
        private float animBiasZ;
        public Vector3 MyAnimBias
        {
            get => new Vector3(this.animBiasX, this.animBiasY, this.animBiasZ);
            set
            {
                this.animBiasX = value.x;
                this.animBiasY = value.y;
                this.animBiasZ = value.z;
            }
        }
        public int AnimSortingOrder;
        // 2021-01-19: "SpotType" got new meaning
        // 0 for static; 1 for on-floor; 2 for furniture.
        // this field is no longer maintained by the string stbl.
        // rather, we'll use xGlobalId for extracting data
        
        private byte spotTypeCode;
        /// <summary>
        /// Stored as a byte through a cast, so the enum's numeric values decide what is written and
        /// read back.
        /// </summary>
        public NpcAnimSpot.SpotType MySpotType
        {
            get => (NpcAnimSpot.SpotType)this.spotTypeCode;
            set => this.spotTypeCode = (byte)value;
        }

        // This will be needed in some cases: 
        // idea is a "twin npc" can appear in the bound anim spot "only under certain conditions"
        // so when you know this flag won't be triggered (like in 'serialize-to-save-load')
        // just use this flag to "always show up" the npc and the linked anim spot
        public bool IsTwinNpc;

        public NpcStateCardV2()
        {

        }

        public NpcStateCardV2(int npc_id, int subscene_id)
        {
            this.NpcId = npc_id;
            this.SubsceneId = subscene_id;
            this.GlobalAnimId = (-1);
            this.IsTwinNpc = false;
        }

        /// <summary>
        /// All copying goes through CopyStateCardFrom, so a new field is copied only if it is added
        /// there.
        /// </summary>
        public NpcStateCardV2(NpcStateCardV2 ref_card)
        {
            CopyStateCardFrom(ref_card);
        }

        /// <summary>
        /// Any spot type other than Static and FloorTile is handled as furniture.
        /// </summary>
        public Vector3 GetMyAdjustedPos()
        {
            if(this.MySpotType == NpcAnimSpot.SpotType.Static)
            {
                return (this.GetMyAdjustedPos_Static());
            }
            
            if(this.MySpotType == NpcAnimSpot.SpotType.FloorTile)
            {
                return (this.GetMyAdjustedPos_FloorTile());
            }

            // else: furniture
            return (this.GetMyAdjustedPos_Furniture());
        }

        private Vector3 GetMyAdjustedPos_Furniture()
        {
            // Looks up the furniture by xGlobalId, then asks the tile set it carries for the
            // anchor of this card's butt grid type.
            var mov_obj = InventoryRelated.HomeDecoManager.Instance.FindMovObjByGlobalId(this.xGlobalId);
            
            Vector2 anchor_pos2D;
            var anchor_exists = mov_obj.MyCarryingTileSet.GetButtSpotPos(this.MyButtSpotGridType, out anchor_pos2D);

            // If there is no anchor for the grid type, the NPC is placed at Vector3.zero.
            if(anchor_exists==false)
            {
                return (Vector3.zero);
            }

            Vector3 retV3 = new Vector3(anchor_pos2D.x, anchor_pos2D.y, 0);
            retV3.z = mov_obj.CurZvalue+0.5f;    //<--- "move a little closer to the camera" to prevent flickering effect
            Debug.Log("furniture-tile, id:"+this.xGlobalId+", npc-pos:"+retV3);
            return (retV3);
        }

        private Vector3 GetMyAdjustedPos_FloorTile()
        {
            var target_tile_set = InventoryRelated.HomeDecoManager.Instance.FindStaticFloorTileSetById(this.xGlobalId);

            if(target_tile_set==null)
            {
                Debug.LogError("cannot find static tile-set, id:"+this.xGlobalId);
                return (Vector3.zero);
            }

            var tileInContext = target_tile_set.GetTileByTileCoord(this.MyTileCoord, false);
            if(tileInContext==null)
            {
                Debug.LogError("tile-set "+target_tile_set.name+
                        " doesnot have tile "+this.MyTileCoord);
                return (Vector3.zero);
            }

            // Occupied field size in tiles, taken along the tile set's x and y.
            int obj_len_x = this.MyFieldSize.x;
            int obj_len_y = this.MyFieldSize.y;

            // For a 1x1 field the bias is (0, 0.0625*2-0.125) = (0,0), so the NPC sits on the
            // tile. For a 2x1 field it is (0.125, 0.0625*3-0.125) = (0.125, 0.0625).
            Vector2 tile_bias_2d = new Vector2(
                0.125f * (obj_len_x - obj_len_y),
                0.0625f * (obj_len_x + obj_len_y) - 0.125f
            );

            // step 1: tile position plus the bias of the occupied field
            Vector3 retV3 = (Vector3)(
                (Vector2)(tileInContext.transform.position) + tile_bias_2d
            );

            // step 2: stay in front of every object behind the occupied field
            var objs_behind = TileUtilities.FindAllObjsBehindSpecifiedArea(TileUtilities.GetAugmentedEdgeForArea(
                this.MyTileCoord,obj_len_x, obj_len_y
            ),target_tile_set, null);

            // Starts at 0, so with no objects behind the field, or only lower ones, z ends at 0.5.
            float highest_zVal = 0;
            foreach(var single_obj in objs_behind)
            {
                if(single_obj.CurZvalue> highest_zVal)
                {
                    highest_zVal = single_obj.CurZvalue;
                }
            }
            retV3.z = highest_zVal + 0.5f;    //<--- "move a little closer to the camera" to prevent flickering effect

            return (retV3);
        }

        /// <summary>
        /// Also marks the static spot as occupied, so computing a static card's position changes
        /// that spot's state.
        /// </summary>
        private Vector3 GetMyAdjustedPos_Static()
        {
            var retObj = NpcAnimAssigner.Instance.FindStaticAnimSpotById(this.xGlobalId);
            retObj.IsOccupied = true;
            var retPos = retObj.GetMyStaticSpotPos();
            // The spot's own z is dropped, so the final z comes only from MyAnimBias.z.
            retPos.z = 0;
            retPos += this.MyAnimBias;
            return (retPos);
        }

        /// <summary>
        /// Copies all twelve stored values, including tile coord, field size, anim bias and spot
        /// type through their properties.
        /// </summary>
        public void CopyStateCardFrom(NpcStateCardV2 ref_card)
        {
            this.NpcId = ref_card.NpcId;
            this.SubsceneId = ref_card.SubsceneId;
            this.GlobalAnimId = ref_card.GlobalAnimId;
            this.xGlobalId = ref_card.xGlobalId;
            this.isNegativeSign = ref_card.isNegativeSign;
            this.IsTwinNpc = ref_card.IsTwinNpc;
            this.MyAnimBias = ref_card.MyAnimBias;
            this.MySpotType = ref_card.MySpotType;
            this.AnimSortingOrder = ref_card.AnimSortingOrder;
            this.MyTileCoord = ref_card.MyTileCoord;
            this.MyFieldSize = ref_card.MyFieldSize;
            this.MyButtSpotCode = ref_card.MyButtSpotCode;
        }
    }
}
