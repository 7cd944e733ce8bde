/*
 * Enums for custom decoration placement. CarryGridType lists grid kinds with Up_ and Down_
 * prefixes, and TileFloorType lists first floor, second floor and outdoor. NotAssigned is 0 in
 * both, which is also the value of an unset field of either enum.
 */
using UnityEngine;

namespace CustomDecorationRelated
{
    public enum CarryGridType
    {
        NotAssigned = 0,
        Up_Tile_Earth = 1,
        Up_Tile_Indoor = 2,
        /// <summary>
        /// The numbers are explicit and not grouped by prefix, so integer values stored elsewhere
        /// depend on these exact numbers.
        /// </summary>
        Down_General_OnlyOnGround = 3,
        Up_Desk_1 = 4,
        Up_Desk_2 = 5,
        Down_General_CanBeOnDesk = 6,
        Up_PlantPot = 7,
        Down_Plant_Small = 8,
        Down_General_OnlyOnEarth = 9,
        Up_Stove_1 = 10,
        Up_Stove_2 = 11,
        Down_CookingPot = 12,
        Up_Butt_1 = 13,
        Up_Butt_2 = 14,
        Up_PlanPotSupport = 15,
        Down_PlanPot = 16,
    }

    public enum TileFloorType
    {
        NotAssigned = 0,
        FirstFloor = 1,
        SecondFloor = 2,
        OutDoor = 3,
    }
}
