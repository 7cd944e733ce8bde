/*
 * Holds the grid math shared by the decoration code. It converts world positions to floor or wall
 * tile coordinates, encodes the four facing directions as vectors and byte codes, and gives the
 * base sorting order per floor type. GetAugmentedEdgeForArea produces the coordinates just past an
 * area's far sides, and FindAllObjsBehindSpecifiedArea walks those coordinates outward diagonally
 * through a holder's tiles to collect the objects standing behind the area.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CustomDecorationRelated
{
    public static class TileUtilities
    {
        /// <summary>
        /// Width and height of one floor tile in world units, so a tile is twice as wide as it is
        /// tall.
        /// </summary>
        public const float HorizontalTileSizeX = 0.5f;
        public const float HorizontalTileSizeY = 0.25f;
        public const float InverseHorizontalTileSizeX = 1f / HorizontalTileSizeX; //2
        public const float InverseHorizontalTileSizeY = 1f / HorizontalTileSizeY; //4

        /// <summary>
        /// Converts the offset from the grid origin onto the two diagonal tile axes and rounds.
        /// Example: an offset of (0.5, 0.25) gives x = 2*0.5 + 4*0.25 = 2 and y = 4*0.25 - 2*0.5 =
        /// 0, so tile (2, 0). An offset of (0, 0.25) gives (1, 1).
        /// </summary>
        public static Vector2Int CalculateHorizontalTileCoord(Vector3 pos_in_world, Vector3 grid_origin_in_world)
        {
            Vector3 pos_in_grid = pos_in_world - grid_origin_in_world;

            int x_coord = Mathf.RoundToInt(InverseHorizontalTileSizeX * pos_in_grid.x + InverseHorizontalTileSizeY * pos_in_grid.y);
            int y_coord = Mathf.RoundToInt(InverseHorizontalTileSizeY * pos_in_grid.y - InverseHorizontalTileSizeX * pos_in_grid.x);

            return new Vector2Int(x_coord, y_coord);
        }

        public static Vector2Int CalculateVerticalTileCoord(Vector3 pos_in_world, Vector3 grid_origin_in_world, bool is_left = true)
        {
            Vector3 pos_in_grid = pos_in_world - grid_origin_in_world;

            // is_left flips the sign applied to the x offset, so the right wall uses the mirrored
            // axis.
            float switch_right_axis = (is_left ? 1 : -1);

            float cos26 = 3.5777087f;
            
            int x_coord = Mathf.RoundToInt(pos_in_grid.x * -switch_right_axis * 4f);
            // y takes the vertical offset, corrected by half the horizontal run, then scales it by
            // the constant held in cos26 before rounding.
            int y_coord = Mathf.RoundToInt((pos_in_grid.y + pos_in_grid.x * -switch_right_axis * 0.5f) * cos26);

            return new Vector2Int(x_coord, y_coord);
        }

        /// <summary>
        /// Example: RightInside (1,0) becomes RightOutside (0,-1), then LeftOutside (-1,0), then
        /// LeftInside (0,1), then RightInside again, so four calls return the starting vector.
        /// </summary>
        public static Vector2Int ClockwiseRotate(Vector2Int vec)
        {
            return new Vector2Int(vec.y, vec.x * -1);
        }

        /// <summary>
        /// The four facing directions as unit vectors; the byte codes here and the DirecMode
        /// mapping in NpcAnimSpot compare against these values.
        /// </summary>
        public static Vector2Int RightInside { get { return Vector2Int.right; } }
        public static Vector2Int RightOutside { get { return Vector2Int.down; } }

        public static Vector2Int LeftInside { get { return Vector2Int.up; } }
        public static Vector2Int LeftOutside { get { return Vector2Int.left; } }

        public static byte DirecVecToCode(Vector2Int direc)
        {
            if (direc == RightInside)
                return 0;

            if (direc == RightOutside)
                return 1;

            if (direc == LeftInside)
                return 2;

            if (direc == LeftOutside)
                return 3;

            // Any other vector, including zero, maps to 4, which DirecCodeToVec turns into
            // Vector2Int.zero.
            return 4;
        }

        public static Vector2Int DirecCodeToVec(byte direc_code)
        {
            switch (direc_code)
            {
                case 0:
                    return RightInside;

                case 1:
                    return RightOutside;

                case 2:
                    return LeftInside;

                case 3:
                    return LeftOutside;

                default:
                    return Vector2Int.zero;
            }
        }

        public static int GetSortingOrderBasedOnTileFloorType(TileFloorType tile_type)
        {
            switch (tile_type)
            {
                case TileFloorType.FirstFloor:
                    return 200;

                case TileFloorType.SecondFloor:
                    return 300;

                case TileFloorType.OutDoor:
                    return 100;

                // Unlisted floor types share the outdoor base of 100.
                default:
                    return 100;
            }
        }

        public static bool IsFacingInside(Vector2Int facing_direc)
        {
            if (facing_direc == RightInside || facing_direc == LeftInside)
                return true;

            return false;
        }

        public static bool IsFacingRight(Vector2Int facing_direc)
        {
            if (facing_direc == RightInside || facing_direc == RightOutside)
                return true;

            return false;
        }

        public static bool IsOnAxisX(Vector2Int direc)
        {
            // Vector2Int.zero also counts as lying on the x axis.
            return direc.y == 0;
        }

        public static Vector2Int GetTranslationBiasForDirec(Vector2Int direc, int field_max_x, int field_max_y)
        {
            if (direc == LeftOutside)
                return Vector2Int.zero;

            if (direc == LeftInside)
                return new Vector2Int(0, field_max_x);

            if (direc == RightInside)
                return new Vector2Int(field_max_x, field_max_y);

            if (direc == RightOutside)
                return new Vector2Int(field_max_y, 0);

            Debug.LogError("direc " + direc + " not recognized.");
            return Vector2Int.zero;
        }

        //provided the target tile that we want to place on.
        public static float GetHeightBiasIfDesiredToPlaceOn(TileContainer target_tile,
            float y_c, float y_p = 0)
        {
            // A tile that is not on a carrier gets 0.
            float height_bias = 0;

            if (target_tile.IsCarrierTile)
            {
                //desired carrier's new z-height u must know
                ObjectMovable carrier = target_tile.MyCarrierMovObj;

                float local_origin_to_carrier_mesh_center_bias_in_y = carrier.LocalOrignToGraphicCenterBiasInY;
                float carrier_height_bias = target_tile.MySetHolder.MyLocalHeightBias;
                float carrier_z_value = carrier.CurZvalue;

                // Height of the tile centre within its grid, (x + y) times half a tile height. For
                // example, tile (2, 1) gives 3 * 0.125 = 0.375.
                float abs_y = (target_tile.TileCoord.x + target_tile.TileCoord.y) * HorizontalTileSizeY * 0.5f;

                // Adds the tile and object offsets, the holder's local height and the carrier's z
                // value, and removes the carrier's origin-to-graphic offset. It then subtracts 1%
                // of abs_y + y_c and adds a fixed 0.035.
                height_bias = abs_y + y_c - local_origin_to_carrier_mesh_center_bias_in_y + y_p
                        + carrier_height_bias + carrier_z_value - (abs_y + y_c) * 0.01f + 0.035f;
            }

            return height_bias;
        }

        public static List<Vector2Int> GetAugmentedEdgeForArea(Vector2Int origin_global_tile_coord, 
            int cur_max_x, int cur_max_y)
        {
            // Example: with max (2, 3) the list holds (-1,3), (0,3) and (1,3) past the far y side,
            // then (2,-1), (2,0), (2,1) and (2,2) past the far x side, then the corner (2,3). Each
            // is offset by the origin, giving cur_max_x + cur_max_y + 3 entries.
            List<Vector2Int> aug_edge_wrt_global_list = new List<Vector2Int>();

            for (int dx = -1; dx < cur_max_x; dx++)
            {
                Vector2Int edge_c = new Vector2Int(dx, cur_max_y);
                aug_edge_wrt_global_list.Add(origin_global_tile_coord + edge_c);
            }

            for (int dy = -1; dy < cur_max_y; dy++)
            {
                Vector2Int edge_c = new Vector2Int(cur_max_x, dy);
                aug_edge_wrt_global_list.Add(origin_global_tile_coord + edge_c);
            }

            Vector2Int v_corner = new Vector2Int(cur_max_x, cur_max_y);
            aug_edge_wrt_global_list.Add(origin_global_tile_coord + v_corner);

            return aug_edge_wrt_global_list;
        }

        public static List<ObjectMovable> FindAllObjsBehindSpecifiedArea(List<Vector2Int> aug_edge_coords_list,
            TileSetHolder tile_holder, ObjectMovable exclude_obj)
        {
            List<ObjectMovable> obj_to_check_list = new List<ObjectMovable>();

            bool keep_check = true;
            int step_counter = 0;

            while (keep_check)
            {
                step_counter++;
                keep_check = false;
                // Step k shifts every edge coordinate by (k, k), moving diagonally away from the
                // area.
                Vector2Int fold_count = Vector2Int.one * step_counter;

                foreach (Vector2Int edge_tile_c in aug_edge_coords_list)
                {
                    Vector2Int cur_check_tile_coord = edge_tile_c + fold_count;
                    TileContainer cur_tile = tile_holder.GetTileByTileCoord(cur_check_tile_coord, include_inactive: true);
                    if (cur_tile == null)
                        continue;

                    // The loop ends at the first step where no shifted coordinate hits an existing
                    // tile, active or not.
                    keep_check = true; //if the tile exists even beyond the boundary, keep investigating.
                    ObjectMovable obj_in_tile = cur_tile.CarryingMovObj;

                    if (obj_in_tile == null)
                        continue;

                    if (obj_in_tile == exclude_obj) //excluded type
                        continue;

                    // An object covering several tiles is listed only once.
                    if (obj_to_check_list.Contains(obj_in_tile))
                        continue;

                    obj_to_check_list.Add(obj_in_tile);
                }
            }

            return obj_to_check_list;
        }
    }

}
