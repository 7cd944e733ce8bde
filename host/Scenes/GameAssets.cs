using InventoryRelated;
using UnityEngine;
using static Host.SceneKit;

namespace Host.Scenes
{
    /// <summary>
    /// The game's ScriptableObject assets and prefabs under their Resources paths, in the plainest form the jobs need;
    /// their names, descriptions and prices are in src/Assets/Resources/XMLdata/ItemData_CN.xml. Art is a blank placeholder.
    /// </summary>
    public static class GameAssets
    {
        /// <summary>Holds the prefabs: inactive, kept across scenes, as assets are outside every scene.</summary>
        public static Transform PrefabRoot { get; private set; }

        public static Item ItemNone;

        public static void Register()
        {
            PrefabRoot = Obj("Prefabs", active: false).transform;
            Object.DontDestroyOnLoad(PrefabRoot.gameObject);

            ItemNone = NewItem(0, "item_none", ItemTypeTag.NotForSale, ItemTypeTag.NotAssigned);
            NewItem(1, "item_wooden_chair", ItemTypeTag.Furniture, ItemTypeTag.FloorFurniture, ItemTypeTag.Chair);
            NewItem(2, "item_small_carpet", ItemTypeTag.Furniture, ItemTypeTag.Carpet);
            NewItem(3, "item_desk_lamp", ItemTypeTag.Furniture, ItemTypeTag.FloorFurniture);
            NewItem(4, "item_bamboo_rice", ItemTypeTag.Food);
            NewItem(5, "item_potted_plant", ItemTypeTag.Furniture, ItemTypeTag.FloorFurniture);
            NewItem(6, "item_wind_bell", ItemTypeTag.Others, ItemTypeTag.NotForSale);
        }

        public static Item NewItem(int id, string name, params ItemTypeTag[] tags)
        {
            var item = ScriptableObject.CreateInstance<Item>();
            item.name = name;
            item.ItemID = id;
            item.MyItemTypeTags = tags;
            item.ItemSprite = Art(name);
            Resources.Register("ItemPool/" + name, item);
            return item;
        }
    }
}
