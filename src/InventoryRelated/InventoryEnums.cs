/*
 * Item categories and retailer kinds for the inventory. ItemTypeTag values are explicit and not in
 * any grouped order; NotAssigned is 9, so a field left at the default 0 reads as Food.
 */
using UnityEngine;

namespace InventoryRelated
{
    public enum ItemTypeTag
    {
        Food = 0,
        Furniture = 1,
        Others = 2,
        FloorFurniture = 3,
        Carpet = 4,
        WallFurniture = 5,
        FloorPaper = 6,
        WallPaper = 7,
        NotForSale = 8,
        NotAssigned = 9,
        Laptop = 10,
        Bed = 11,
        Bedding = 12,
        MusicInstrument = 13,
        StairsPaper = 14,
        Chair = 15,
        Bathtube = 16,
        Piano = 17,
        Marimba = 18,
    }

    public enum RetailerType
    {
        BeachRetailer = 0,
        MarketRetailer = 1,
        HomeDecoRetailer = 2,
    }
}
