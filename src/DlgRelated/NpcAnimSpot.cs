/*
 * Describes where an NPC animation may play: a static spot looked up by global id, any free floor
 * rectangle of a given size, or a piece of furniture of one item type. CheckIfIcanBeUsedInSubscene
 * dispatches on mySpotType to one of three checks. These checks read NpcAnimAssigner's precomputed
 * results or query HomeDecoManager. The random pickers then choose a concrete furniture id, floor
 * tile or facing mode, with usableDirecs limiting which facings are accepted.
 */
using System.Collections.Generic;
using UnityEngine;
using CustomDecorationRelated;
using InventoryRelated;

namespace DlgRelated
{
    [System.Serializable]
    public class NpcAnimSpot
    {
        public enum SpotType { Static, FloorTile, Furniture }

        public SpotType mySpotType;
        /// <summary>
        /// -1 means no static spot is set; the static check logs an error and refuses the spot.
        /// </summary>
        public int staticSpotGlobalId = -1;

        public ItemTypeTag linkedFurnitureType;
        /// <summary>
        /// When true, furniture must face one of usableDirecs to be chosen; when false, its facing
        /// is ignored.
        /// </summary>
        public bool isSyncedWtihFurnitureDirec = true;
        public NpcAnimPiece.DirecNode.DirecMode[] usableDirecs;

        public bool CheckIfIcanBeUsedInSubscene(int subscene_id, Vector2Int field_size)
        {
            switch (mySpotType)
            {
                case SpotType.Static:
                    return CheckIfIcanBeUsedInSubscene_StaticSpot(subscene_id);

                case SpotType.FloorTile:
                    return CheckIfIcanBeUsedInSubscene_FloorSpot(subscene_id, field_size);

                case SpotType.Furniture:
                    return CheckIfIcanBeUsedInSubscene_FurnitureSpot(subscene_id, field_size);

                default:
                    return false;
            }
        }

        private bool CheckIfIcanBeUsedInSubscene_StaticSpot(int subscene_id)
        {
            if(staticSpotGlobalId == -1)
            {
                Debug.LogError("using static spot but null.");
                return false;
            }

            NpcStaticAnimSpot candidateSpot = NpcAnimAssigner.Instance.FindStaticAnimSpotById(staticSpotGlobalId);

            // A spot in another subscene, or one already occupied, is rejected.
            if (candidateSpot.MySubsceneId != subscene_id)
                return false;

            if (candidateSpot.IsOccupied)
                return false;

            return true;
        }

        private bool CheckIfIcanBeUsedInSubscene_FloorSpot(int subscene_id, Vector2Int field_size)
        {
            if (field_size == Vector2Int.zero)
            {
                Debug.LogError("field-size-def is zero.");
                return false;
            }

            // For 2x2 and 4x4 the answer comes from NpcAnimAssigner's precomputed flags, and
            // subscene_id is not consulted. Other sizes scan every static floor tile set of the
            // subscene.
            if(field_size == new Vector2Int(2, 2))
            {
                return NpcAnimAssigner.Instance.PreComputed_IsFloorTileAvailable_2x2;
            }

            if(field_size == new Vector2Int(4, 4))
            {
                return NpcAnimAssigner.Instance.PreComputed_IsFloorTileAvailable_4x4;
            }

            List<TileSetHolder> cur_tile_set_list = HomeDecoManager.Instance.FindStaticFloorTileSetForSubscene(subscene_id);

            if (cur_tile_set_list.Count == 0)
                return false;

            foreach (TileSetHolder tile_set in cur_tile_set_list)
            {
                if (tile_set.CheckIfExistsAvailableFloorSpot(field_size))
                    return true;
            }

            return false;
        }

        private bool CheckIfIcanBeUsedInSubscene_FurnitureSpot(int subscene_id, Vector2Int field_size)
        {
            List<int> cur_furniture_spot_candidList = new List<int>();

            // Beds and chairs use NpcAnimAssigner's precomputed flag and id list. Any other type
            // queries HomeDecoManager for the subscene with no sub-furniture item required.
            if(linkedFurnitureType == ItemTypeTag.Bed)
            {
                if (!NpcAnimAssigner.Instance.PreComputed_IsFurnitureAvailable_Bed)
                    return false;

                cur_furniture_spot_candidList = NpcAnimAssigner.Instance.PreComputed_BedGlobalIdList;
            }

            else if (linkedFurnitureType == ItemTypeTag.Chair)
            {
                if (!NpcAnimAssigner.Instance.PreComputed_IsFurnitureAvailable_Chair)
                    return false;

                cur_furniture_spot_candidList = NpcAnimAssigner.Instance.PreComputed_ChairGlobalIdList;
            }

            else
            {
                cur_furniture_spot_candidList = HomeDecoManager.Instance.FindCertainTypeOfFurnitureForSubscene(linkedFurnitureType, subscene_id, null);
            }

            if (cur_furniture_spot_candidList.Count == 0)
                return false;

            if (!CheckIfRequiredDirecIsSupportable(cur_furniture_spot_candidList))
                return false;

            return true;
        }

        private bool CheckIfRequiredDirecIsSupportable(List<int> furniture_id_list)
        {
            // Without direction syncing any non-empty list passes; with it, one furniture facing a
            // supported direction is enough.
            if (!isSyncedWtihFurnitureDirec)
                return true;

            foreach(int obj_id in furniture_id_list)
            { 
                Vector2Int curfurniture_direc = HomeDecoManager.Instance.FindMovObjByGlobalId(obj_id).FacingDirec;
                if (CheckIfSupportsDirec(curfurniture_direc))
                    return true;
            }

            return false;
        }

        public int RandomlyPickOneAvailableFurnitureSpot(int subscene_id, Item required_sub_furniture_item)
        {
            // Unlike the availability check, this queries HomeDecoManager for every type and
            // passes required_sub_furniture_item, so the precomputed bed and chair lists are not
            // used here.
            List<int> cur_furniture_spot_candidList = HomeDecoManager.Instance.FindCertainTypeOfFurnitureForSubscene(linkedFurnitureType, subscene_id, required_sub_furniture_item);

            if (cur_furniture_spot_candidList.Count == 0)
                return -1;

            List<int> pickable_global_id_list = new List<int>();
            foreach(int obj_id in cur_furniture_spot_candidList)
            {
                Vector2Int curfurniture_direc = HomeDecoManager.Instance.FindMovObjByGlobalId(obj_id).FacingDirec;
                if(!isSyncedWtihFurnitureDirec || CheckIfSupportsDirec(curfurniture_direc))
                {
                    pickable_global_id_list.Add(obj_id);
                }
            }

            // Returns -1 when furniture of the type exists but none faces a usable direction.
            if (pickable_global_id_list.Count == 0)
                return -1;

            // Integer Random.Range excludes its upper bound, so each index in the list is equally
            // likely.
            int pick_id = Random.Range(0, pickable_global_id_list.Count);
            Debug.Log("total pickable furniture-spot (same type): " + pickable_global_id_list.Count + ", randomed:" + pick_id + ", picked-id" + pickable_global_id_list[pick_id]);
            return pickable_global_id_list[pick_id];
        }

        public TileContainer RandomlyPickOneAvailableFloorSpot(int subscene_id, Vector2Int field_size)
        {
            List<TileSetHolder> cur_tile_set_list = HomeDecoManager.Instance.FindStaticFloorTileSetForSubscene(subscene_id);

            // Candidates from every tile set go into one list, each being the corner tile of a
            // free field_size rectangle. A set with more free corners is therefore more likely to
            // be picked.
            List<TileContainer> floor_to_place_candid_list = new List<TileContainer>();

            foreach (TileSetHolder tile_set in cur_tile_set_list)
            {
                tile_set.FillInTilesAvailableForFloorSpot(floor_to_place_candid_list, field_size);
            }

            if(floor_to_place_candid_list.Count == 0)
            {
                Debug.LogError("tile-list count=0");
                return null;
            }

            int picked_rand = Random.Range(0, floor_to_place_candid_list.Count);

            if (NpcGlobalManagerV2.Instance.LogNpcAnimRelatedMessage)
            { 
                Debug.Log("total pickable floor-spots:" + floor_to_place_candid_list.Count + ", randomed:" + picked_rand + ", tile:"
                    + floor_to_place_candid_list[picked_rand].TileCoord + ", set-id:" + floor_to_place_candid_list[picked_rand].MySetHolder.MyGlobalId);
            }

            return floor_to_place_candid_list[picked_rand];
        }

        public NpcAnimPiece.DirecNode.DirecMode RandomlyPickOneUsableDirec()
        {
            // Each array entry is equally likely, so a mode listed twice has twice the chance.
            int picked_idx = Random.Range(0, usableDirecs.Length);
            return usableDirecs[picked_idx];
        }

        private bool CheckIfSupportsDirec(Vector2Int direc)
        {
            NpcAnimPiece.DirecNode.DirecMode pickable_direc_mode = DirecVecToDirecMode(direc);

            foreach (NpcAnimPiece.DirecNode.DirecMode supportable_mode in usableDirecs)
            {
                if (supportable_mode == pickable_direc_mode)
                    return true;
            }

            return false;
        }

        private NpcAnimPiece.DirecNode.DirecMode DirecVecToDirecMode(Vector2Int direc)
        {
            NpcAnimPiece.DirecNode.DirecMode pickable_direc_mode;
            // Any vector matching none of the first three, including zero, becomes RightOutside.
            if (direc == TileUtilities.LeftInside)
                pickable_direc_mode = NpcAnimPiece.DirecNode.DirecMode.LeftInside;

            else if (direc == TileUtilities.LeftOutside)
                pickable_direc_mode = NpcAnimPiece.DirecNode.DirecMode.LeftOutside;

            else if (direc == TileUtilities.RightInside)
                pickable_direc_mode = NpcAnimPiece.DirecNode.DirecMode.RightInside;

            else
                pickable_direc_mode = NpcAnimPiece.DirecNode.DirecMode.RightOutside;

            return pickable_direc_mode;
        }

        /// <summary>
        /// Returns the matching mode when usableDirecs holds it; otherwise logs an error and falls
        /// back to the first usable mode.
        /// </summary>
        public NpcAnimPiece.DirecNode.DirecMode PickDirecModeBasedOnDirecVec(Vector2Int direc)
        {
            NpcAnimPiece.DirecNode.DirecMode vec_recog_direc_mode = DirecVecToDirecMode(direc);

            foreach (NpcAnimPiece.DirecNode.DirecMode supportable_mode in usableDirecs)
            {
                if (supportable_mode == vec_recog_direc_mode)
                    return supportable_mode;
            }

            Debug.LogError("cannot find usable direc for vec:" + direc + ", recognized as " + vec_recog_direc_mode);
            return usableDirecs[0];
        }

        public Vector3 RandomlyPickOneUsableBias()
        {
            return Vector3.zero;
        }
    }
}
