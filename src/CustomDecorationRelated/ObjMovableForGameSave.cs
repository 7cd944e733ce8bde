/*
 * Flat serializable snapshot of a movable decoration object. It stores the linked item id, the
 * facing direction as a byte code, the global tile coordinate as two ints, the id of whatever
 * holds the object, the object's own global and subscene ids, and a copy of its interaction module
 * states. The constructor fills every field from a live ObjectMovable. The Get/Set pairs convert
 * between vector form and the stored primitive fields.
 */
using System;
using UnityEngine;

namespace CustomDecorationRelated
{
    [System.Serializable]
    public class ObjMovableForGameSave
    {
        public int linkedItemId;
        public byte codeFacingDirec;
        /// <summary>
        /// Holds the floor tile set's global id when isOnFloor is true, and otherwise the global id
        /// of the movable object that carries this one.
        /// </summary>
        public int tileSetHolderGlobalId;
        public bool isOnFloor;
        public int globalTileCoordX;
        public int globalTileCoordY;
        public int myGlobalId;
        public int mySubsceneId;

        /// <summary>
        /// Null when the source object had no states; otherwise an array of the same length.
        /// </summary>
        public int[] myInteractModuleStates;

        public ObjMovableForGameSave()
        {

        }

        public ObjMovableForGameSave(ObjectMovable obj_movable)
        {
            this.linkedItemId = obj_movable.LinkedItem.ItemID;
            this.SetFacingDirec(obj_movable.FacingDirec);
            this.SetTileCoord(obj_movable.CurPosTile.TileCoord);
            this.isOnFloor = obj_movable.IsOnFloor;
            this.tileSetHolderGlobalId = isOnFloor? obj_movable.CurPosTile.MySetHolder.MyGlobalId
                :obj_movable.CarriedByMovObj.MyGlobalId;
            this.mySubsceneId = obj_movable.MySubsceneId;
            this.myGlobalId = obj_movable.MyGlobalId;
            // 2021-01-09: add memory code to interactable mov-obj
            var ref_states = obj_movable.MyInteractModuleStates;
            if(ref_states ==null)
            {
                this.myInteractModuleStates = null;
            }
            else
            {
                // Elements are copied one by one into a new array, so later changes to the live
                // object's array do not alter the snapshot.
                this.myInteractModuleStates = new int[ref_states.Length];
                for(int i=0;i< ref_states.Length;i++)
                {
                    this.myInteractModuleStates[i] = ref_states[i];
                }
            }
        }

        public Vector2Int GetTileCoord()
        {
            return new Vector2Int(this.globalTileCoordX, this.globalTileCoordY);
        }

        public void SetTileCoord(Vector2Int tile_coord)
        {
            this.globalTileCoordX = tile_coord.x;
            this.globalTileCoordY = tile_coord.y;
        }

        public Vector2Int GetFacingDirec()
        {
            return (TileUtilities.DirecCodeToVec(this.codeFacingDirec));
        }

        public void SetFacingDirec(Vector2Int facing_direc)
        {
            // The vector is stored as a byte code through TileUtilities, and GetFacingDirec
            // converts it back the same way.
            this.codeFacingDirec = TileUtilities.DirecVecToCode(facing_direc);
        }
    }
}
