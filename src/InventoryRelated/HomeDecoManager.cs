/*
 * Manages home decoration: static floor tile sets, static surface papers, a laptop object and a
 * registry of placed movable objects keyed by global id. Awake numbers the static tile sets, and
 * Start asks GameManagerBtwScenes to load saved decoration data. That data comes back through the
 * Recover methods, which rebuild objects onto tiles and return anything unplaceable to the
 * inventory. Export writes objects in carry-layer order, so on reload every carrier is rebuilt and
 * registered before the objects resting on it look it up by id. The registry also answers queries
 * from NPC animation code about furniture types, beds and sub-items per subscene.
 */
using UnityEngine;
using System.Collections.Generic;
using CustomDecorationRelated;

namespace InventoryRelated
{
    /// <summary>
    /// Singleton decoration manager; the registry of movable objects below is shared with the NPC
    /// and sorting code through its public methods.
    /// </summary>
    public class HomeDecoManager : MonoBehaviour
    {
        //child-objs (to be assigned in Editor)
        [SerializeField] private TileSetHolder[] staticTileSets;
        [SerializeField] private Transform[] transMovObjStorePlaces;
        [SerializeField] private ObjectMovable tuanLaptop;
        [SerializeField] private TileContainer tuanLaptopDefaultTile;
        [SerializeField] private ObjSurfPaper[] staticSurfPapers;

        public static HomeDecoManager Instance { get; private set; }

        //--------------
        void Awake()
        {
            // Singleton setup; InitAtAwake still runs afterwards.
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            //only InitAtAwake the tileSetHolder, no more init. Because other components might reset the holders
            //at their awake, causing re-init invalid.
            InitAtAwake();
        }

        // Start is called before the first frame update
        void Start()
        {
            //load decoration
            InitAtStart();
        }


        private void InitAtAwake()
        {
            //static holders
            int static_id = 0;
            // Each static holder's global id equals its index in staticTileSets, which lets
            // recovery index the array directly with a saved floor holder id.
            foreach (TileSetHolder each_holder in staticTileSets)
            {
                each_holder.SetMyGlobalId(static_id);
                each_holder.InitAsCarrierTileSet(null);
                // Only floor-furniture holders get a floor sort list.
                if (each_holder.IsFloorFurniture)
                    ObjMovSortingManager.Instance.AddOneFloorSortListDuringInit(static_id);

                static_id++;
            }
        }

        private void InitAtStart()
        {
            // Loading is left until Start, after every Awake, so the static holders are already
            // numbered when saved objects are placed on them.
            GameManagerBtwScenes.Instance.LoadHomeDecoData();
        }

        private void OnDestroy()
        {
            
        }

        public Transform GetObjStoreParentForCurSubscene()
        {
            int c_subscene_id = MainManager.Instance.CurActiveSubsceneId;
            // Indexed by subscene id, so the array needs one entry per subscene.
            return transMovObjStorePlaces[c_subscene_id];
        }

        public void AllocateGlobalIdAndAddToAtSceneList(ObjectMovable cur_active_obj)
        {
            //assuming that list wont ever be TOO large
            int temp_id = 1;
            while(totalMovObjAtSceneSet.ContainsKey(temp_id))
                temp_id++;

            //the first one gets "1", "0" is reserved for tuanlaptop
            cur_active_obj.MyGlobalId = temp_id;
            // The dictionary key always equals the object's MyGlobalId. Removal and lookup depend
            // on that match.
            totalMovObjAtSceneSet.Add(temp_id, cur_active_obj);

            Debug.Log("mov-obj " + cur_active_obj.name + " has been added to list. global-id:" + temp_id);
        }

        public void ClearNpcAnimOccupationStateOfAllMovObjAtScene()
        {
            // Called before NPC animations are reassigned, so no object stays marked as in use by
            // a previous animation.
            if (totalMovObjAtSceneSet.Count == 0)
                return;

            foreach (KeyValuePair<int, ObjectMovable> pair in totalMovObjAtSceneSet)
                pair.Value.SetOccupiedByNpcAnim(false);
        }

        public void RemoveOneMovObjFromAtSceneList(ObjectMovable cur_active_obj)
        {
            int temp_id = cur_active_obj.MyGlobalId;
            // An object that is not registered is only logged; nothing else changes.
            if (!totalMovObjAtSceneSet.ContainsKey(temp_id))
            {
                Debug.Log("mov-obj-list does NOT contain " + cur_active_obj.name + ", global-id:" + temp_id);
                return;
            }

            if (!totalMovObjAtSceneSet.Remove(temp_id))
                Debug.LogError("something is wrong when removing (" + cur_active_obj.name + ", global-id:" + temp_id + ") from mov-obj-list");
            else
                Debug.Log("mov-obj " + cur_active_obj.name + ", global-id: " + temp_id + " has been removed from the mov-obj-list");

        }

        public ObjectMovable FindMovObjByGlobalId(int mov_obj_global_id)
        {
            //in this case, the mov-obj stored somewhat-anomaly, need to notify the dev
            if (!totalMovObjAtSceneSet.ContainsKey(mov_obj_global_id))
            {
                Debug.LogError("mov-obj-list does NOT contain global-id:" + mov_obj_global_id);
                return null;
            }

            totalMovObjAtSceneSet.TryGetValue(mov_obj_global_id, out ObjectMovable temp);
            return temp;
        }

        public List<Item> GetTheListOfAllBedItemsAtScene()
        {
            List<Item> temp = new List<Item>();
            foreach(KeyValuePair<int, ObjectMovable> pair in totalMovObjAtSceneSet)
            {
                Item item = pair.Value.LinkedItem;
                // Each bed item is added once, even when several placed objects share the same
                // item.
                if (item.IsBed && !temp.Contains(item))
                    temp.Add(item);
            }

            return temp;
        }


        //====================================
        //When game loaded, recover the decorations from the saved data
        public void RecoverStaticSurfPapers(int[] saved_paper_states)
        {
            // Every paper is reset first. With null save data or a length mismatch, all papers
            // therefore stay at their initial state.
            for (int i = 0; i < staticSurfPapers.Length; i++)
                staticSurfPapers[i].Init();

            if (saved_paper_states == null)
                return;

            if (saved_paper_states.Length != staticSurfPapers.Length)
                return;

            for (int i = 0; i < staticSurfPapers.Length; i++)
            {
                int paper_item_id = saved_paper_states[i];
                // An item id of 0 leaves that paper at its initial state.
                if (paper_item_id == 0)
                    continue;

                staticSurfPapers[i].ReplaceMyCurSurfPaperWith(paper_item_id, true);
                Debug.Log("surf-ctrl " + staticSurfPapers[i].name + " recovered with item-" + paper_item_id);
            }

        }

        public void RecoverMovObjAtSceneFromSaveData(ObjMovableForGameSave[] saved_objs)
        {
            // Cleared first, so a failed or skipped load leaves an empty registry rather than
            // stale entries.
            totalMovObjAtSceneSet.Clear();

            //if the opening hasn't finished, wont have any mov-obj stored (null)
            if (!GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone())
                return;

            Debug.Log("-----------------------");

            if (saved_objs == null)
            {
                Debug.Log("saved-mov-obj is empty.");
                return;
            }

            string temp_details = "";
            // This first pass only builds a log line; the objects are rebuilt in the second pass.
            for (int i = 0; i < saved_objs.Length; i++)
            {
                ObjMovableForGameSave cur_saved_obj = saved_objs[i];
                Item cur_item = ItemPoolManager.Instance.GetOneItemByID(cur_saved_obj.linkedItemId);
                temp_details += ("[obj name:" + cur_item.name + ", global-id: " + cur_saved_obj.myGlobalId + "], ");
            }

            Debug.Log("start recovering mov-obj, saved-obj-count:" + saved_objs.Length + "details: " + temp_details);

            for (int i = 0; i < saved_objs.Length; i++)
            {
                ObjMovableForGameSave cur_saved_obj = saved_objs[i];
                ObjectMovable new_mov_obj = RecoverOneMovObjFromData(cur_saved_obj);
                //if unable to recover furniture at save-data position, notify the dev
                //for now, just move the obj-item back to player-inventory
                if (new_mov_obj == null)
                    PlayerDataManager.Instance.AddOneItemToInventory(cur_saved_obj.linkedItemId);
                else
                {
                    totalMovObjAtSceneSet.Add(new_mov_obj.MyGlobalId, new_mov_obj);
                    Debug.Log("mov-obj " + new_mov_obj.name + " has been recovered to deco-list. carry-layer-order" + new_mov_obj.MyCarryLayerOrder);
                }
            }

            Debug.Log("mov-obj recover completed.");
        }

        public void RecoverLaptopFromSaveData(ObjMovableForGameSave saved_obj)
        {
            // The laptop always takes id 0, which the allocator never hands out, and subscene 0. A
            // successful recovery then overwrites the id with the saved one.
            tuanLaptop.MyGlobalId = 0;
            tuanLaptop.MySubsceneId = 0;

            Debug.Log("----------------");
            Debug.Log("recovering laptop");

            //null-save-data = game-opening is done but no saved-data
            if (saved_obj == null)
            {
                Debug.Log("cannot find saved laptop. Use default laptop pos");
                InitLaptopAtDefaultTile();
                return;
            }

            //if the opening hasn't finished, put the laptop to default
            if (!GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone())
            {
                Debug.Log("Opening is NOT done. Use default laptop pos");
                InitLaptopAtDefaultTile();
                return;
            }

            if(!RecoverSpecifiedMovObjBasedOnData(tuanLaptop, saved_obj))
            {
                Debug.Log("cannot recover laptop at saved pos. Use default laptop pos");
                InitLaptopAtDefaultTile();
            }
        }

        private void InitLaptopAtDefaultTile()
        {
            // If another object sits on the default tile, it is asked to retrieve itself first. An
            // error is logged if the tile is still taken, and placement is then attempted anyway.
            if (tuanLaptopDefaultTile.IsOccupied)
            {
                ObjectMovable movable_obj = tuanLaptopDefaultTile.CarryingMovObj;
                movable_obj.AttemptToRetrieveMyself();
                if (tuanLaptopDefaultTile.IsOccupied)
                    Debug.LogError("tile " + tuanLaptopDefaultTile.TileCoord + " still occupied after removing " + movable_obj.name);

            }

            tuanLaptop.Init();
            tuanLaptop.AttemptToPlaceMyselfOnto(tuanLaptopDefaultTile);
        }
        
        private bool RecoverSpecifiedMovObjBasedOnData(ObjectMovable temp_mov_obj, ObjMovableForGameSave temp_saved_obj)
        {
            // The saved id is applied before Init, so the object keeps its identity for carrier
            // lookups and later exports.
            temp_mov_obj.MyGlobalId = temp_saved_obj.myGlobalId;
            temp_mov_obj.Init();

            //get the correct tileset-holder
            int target_tile_set_holder_id = temp_saved_obj.tileSetHolderGlobalId;
            TileSetHolder target_tile_set;

            //if on-floor, look for correct floor-holder
            if (temp_saved_obj.isOnFloor)
            {
                // Floor objects index staticTileSets by the saved holder id; this relies on the
                // index-equals-id numbering done in InitAtAwake.
                target_tile_set = staticTileSets[target_tile_set_holder_id];
            }
            else
            {
                //the target furniture to carry the mov-obj might not exist (recovery order might be wrong?)
                ObjectMovable carry_furniture = FindMovObjByGlobalId(target_tile_set_holder_id);
                if (carry_furniture == null)
                {
                    Debug.LogError("obj " + temp_mov_obj.name + " expected to be carried by (id-" + target_tile_set_holder_id + ") but does NOT exist.");
                    return false;
                }

                target_tile_set = carry_furniture.MyCarryingTileSet;
                if (target_tile_set == null)
                {
                    Debug.LogError("obj " + temp_mov_obj.name + "expected to be carried by obj " + carry_furniture.name + " but no carrier-plane.");
                    return false;
                }
            }

            //get the correct tile in tileset
            Vector2Int target_tile_coord = temp_saved_obj.GetTileCoord();
            Vector2Int target_facing = temp_saved_obj.GetFacingDirec();

            // A coordinate missing from the target tile set fails the whole recovery for this
            // object.
            TileContainer target_parent_tile = target_tile_set.GetTileByTileCoord(target_tile_coord);
            //in this case, the mov-obj stored somewhat-anomaly, need to notify the dev
            if (target_parent_tile == null)
            {
                Debug.LogError("mov-obj (" + temp_mov_obj.name + ", global-id: " + temp_mov_obj.MyGlobalId
                    + ") attempt tile-coord " + target_tile_coord +" does NOT exist in holder" + target_tile_set.name);
                return false;
            }

            //after knowing which is the mother tile for the mov-obj, let it init itself
            //(move to the correct tile, activate itself...etc)
            temp_mov_obj.AttemptToInitMyselfOn(target_parent_tile, target_facing);

            // Interaction module states are restored only after the object has been placed on its
            // tile.
            temp_mov_obj.LoadInteractModuleStates(temp_saved_obj.myInteractModuleStates);

            return true;
        }

        private ObjectMovable RecoverOneMovObjFromData(ObjMovableForGameSave temp_saved_obj)
        {
            //every object in scene are clone versions of the object-item
            ObjectMovable object_item = ItemPoolManager.Instance.GetOneMovableObjectByID(temp_saved_obj.linkedItemId);
            int assigned_scene_id = temp_saved_obj.mySubsceneId;
            Transform trans_to_store = transMovObjStorePlaces[assigned_scene_id];

            ObjectMovable clone_obj = Instantiate(object_item, trans_to_store);
            Debug.Log("recovering one " + object_item.name + ", global-id:" + temp_saved_obj.myGlobalId + ", tile-set-id: " + temp_saved_obj.tileSetHolderGlobalId + 
                ", subscene-id:" + temp_saved_obj.mySubsceneId);

            //see if the data is recoverable
            if (RecoverSpecifiedMovObjBasedOnData(clone_obj, temp_saved_obj))
                return clone_obj;
            else
            {
                // A clone that cannot be placed is destroyed, and null tells the caller to refund
                // the item.
                Destroy(clone_obj.gameObject);
                return null;
            }
        }


        //===================================
        //When game save, export the decoration data
        public int[] ExportStaticSurfPaperStatesForGameSave()
        {
            // One item id per static paper in array order. Recovery requires the same length when
            // reading it back.
            int count = staticSurfPapers.Length;
            int[] paper_item_id = new int[count];

            for (int i = 0; i < count; i++)
                paper_item_id[i] = staticSurfPapers[i].CurItemId;

            return paper_item_id;
        }

        public ObjMovableForGameSave ExportLaptopForGameSave()
        {
            // The laptop is exported on its own, outside the registry list.
            return new ObjMovableForGameSave(tuanLaptop);
        }

        public ObjMovableForGameSave[] ExportMovObjListForGameSave()
        {
            int count = totalMovObjAtSceneSet.Count;
            // An empty registry exports null, which the loader treats as no saved objects.
            if (count == 0)
                return null;

            ObjMovableForGameSave[] export_data = new ObjMovableForGameSave[count];
            int temp_index = 0;
            // Layer 0 is the floor level and higher layers are carried by lower ones. Exporting
            // layer by layer puts carriers before the objects they carry.
            int max_layer = FindMaxCarryLayerOrder();
            string ids = "all-ids: ";
            // Makes one pass over the registry per layer. For example, objects on layers {0, 1, 0}
            // give a max of 1 and two passes, writing both layer-0 objects before the layer-1 one.
            for (int l = 0; l <= max_layer; l++)
            {
                foreach (KeyValuePair<int, ObjectMovable> pair in totalMovObjAtSceneSet)
                {
                    ObjectMovable cur_obj = pair.Value;
                    if (cur_obj.MyCarryLayerOrder != l)
                        continue;

                    ObjMovableForGameSave each_data = new ObjMovableForGameSave(cur_obj);
                    export_data[temp_index] = each_data;
                    ids += "[" + cur_obj.MyGlobalId + ":" + cur_obj.LinkedItem.name + "], ";
                    temp_index++;
                }
            }


            Debug.Log("deco-manager: exported " + count + " items." + ids);

            return export_data;
        }
        private int FindMaxCarryLayerOrder()
        {
            // Starts at 0, so an empty registry or one with only floor objects gives a single
            // layer pass.
            int result = 0;
            foreach (KeyValuePair<int, ObjectMovable> pair in totalMovObjAtSceneSet)
            {
                int cur_order = pair.Value.MyCarryLayerOrder;
                if (cur_order > result)
                    result = cur_order;
            }

            return result;
        }


        //======================
        //---Check status / other operations
        public bool CheckIfContainFurnitureWithSubItemAtGivenSubscene(int sub_item_id, int subscene_id)
        {
            foreach (KeyValuePair<int, ObjectMovable> pair in totalMovObjAtSceneSet)
            {
                ObjectMovable cur_obj = pair.Value;
                if (cur_obj.MySubsceneId != subscene_id)
                    continue;

                // Only bed furniture is checked for the sub-item; other furniture in the subscene
                // is ignored.
                if (!cur_obj.LinkedItem.IsBed)
                    continue;

                if(cur_obj.CheckIfContainsSubItem(sub_item_id))
                    return true;
            }

            return false;
        }

        public List<TileSetHolder> FindStaticFloorTileSetForSubscene(int subscene_id)
        {
            List<TileSetHolder> list = new List<TileSetHolder>();
            foreach (TileSetHolder each_holder in staticTileSets)
            {
                // Both conditions must hold: the holder is in the given subscene and is floor
                // furniture.
                if (each_holder.MySubsceneId != subscene_id)
                    continue;

                if (each_holder.IsFloorFurniture)
                    list.Add(each_holder);
            }

            return list;
        }

        public TileSetHolder FindStaticFloorTileSetById(int global_id)
        {
            foreach (TileSetHolder each_holder in staticTileSets)
            {
                // Searches by each holder's stored id rather than by array index. A miss logs an
                // error and returns null.
                if (each_holder.MyGlobalId != global_id)
                    continue;

                return each_holder;
            }

            Debug.LogError("cannot find tile-set with id-" + global_id);
            return null;
        }

        public bool CheckIfContainsFurnitureTypeForSubscene(ItemTypeTag furniture_type, int subscene_id)
        {
            foreach (KeyValuePair<int, ObjectMovable> pair in totalMovObjAtSceneSet)
            {
                ObjectMovable cur_obj = pair.Value;
                if (cur_obj.MySubsceneId != subscene_id)
                    continue;

                if (cur_obj.LinkedItem.CheckIfMyTagsContain(furniture_type))
                    return true;
            }

            return false;
        }


        public List<int> FindCertainTypeOfFurnitureForSubscene(ItemTypeTag furniture_type, int subscene_id, Item required_sub_furniture_item = null)
        {
            // Returns registry keys (global ids), not objects. These are the same ids NPC state
            // cards compare with an object's MyGlobalId.
            List<int> list = new List<int>();
            foreach (KeyValuePair<int, ObjectMovable> pair in totalMovObjAtSceneSet)
            {
                ObjectMovable cur_obj = pair.Value;
                if (cur_obj.MySubsceneId != subscene_id)
                    continue;

                if (!cur_obj.LinkedItem.CheckIfMyTagsContain(furniture_type))
                    continue;
                
                //there are cases that we need to specifically find certain sub-furniture
                if (required_sub_furniture_item == null)
                    list.Add(pair.Key);
                else
                {
                    if (cur_obj.CheckIfContainsSubItem(required_sub_furniture_item.ItemID))
                        list.Add(pair.Key);
                }
            }

            return list;
        }


        //object store related------------------------------------
        //a set here to accessed by other sub-objs, to check its status
        private Dictionary<int, ObjectMovable> totalMovObjAtSceneSet = new Dictionary<int, ObjectMovable>();
    }


    /// <summary>
    /// One inventory stack: an item, its count, and when it was last acquired in both real time and
    /// in-game xday.
    /// </summary>
    [System.Serializable]
    public class ItemElement
    {
        //with item and how many same items exists
        public ItemElement(Item item, int item_count = 1)
        {
            // A new stack is stamped with the current time and xday from GameTimer.
            MyItem = item;
            ItemCount = item_count;
            UpdateAcquiredDay();
        }

        public ItemElement(SaveItemElement saved_elem)
        {
            int item_id = saved_elem.itemId;
            // Restoring from save looks the item up by id and keeps the saved timestamps rather
            // than stamping new ones.
            MyItem = ItemPoolManager.Instance.GetOneItemByID(item_id);
            ItemCount = saved_elem.itemCount;
            LastAcquiredDate = saved_elem.lastAcquiredDate;
            LastAcquiredXday = saved_elem.LastAcquiredXday;
        }

        public int AddOneCount()
        {
            // Each added unit also refreshes the acquired timestamps, so they always reflect the
            // most recent unit.
            ItemCount++;
            UpdateAcquiredDay();
            return ItemCount;
        }

        private void UpdateAcquiredDay()
        {
            LastAcquiredDate = GameTimer.Instance.SystemTimeNow;
            LastAcquiredXday = GameTimer.Instance.XdayInGame;
        }

        //-----------------------
        public Item MyItem { get; private set; }
        //does NOT include the quest-tracking
        public int ItemCount { get; set; }
        public System.DateTime LastAcquiredDate { get; set; }
        public int LastAcquiredXday { get; set; }
    }
}
