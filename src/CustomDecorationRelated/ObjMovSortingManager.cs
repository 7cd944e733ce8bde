/*
 * Keeps draw order for movable objects, with one sort controller per floor keyed by static
 * tile-set index. Each controller holds a floor-level node list, and each node holds a nested list
 * for the objects it carries, so an object's list is found by walking its carrier chain down from
 * the floor list. UpdateSortingOrder takes a node out of its old list and puts it into the list
 * for its current tile and carrier. It then rebuilds the behind-of edges, reorders that list with
 * a depth-first topological sort and rewrites z values for the whole floor. Every step relies on
 * IndexInCurSortingPlane matching the object's position in its list, and both removal and sorting
 * rewrite it.
 */
using System.Collections.Generic;
using UnityEngine;


namespace CustomDecorationRelated
{
    public class ObjMovSortingManager : MonoBehaviour
    {
        /// ==================================== ///
        /// Singleton Setup
        /// ==================================== ///
        public static ObjMovSortingManager Instance { get; private set; }
        /// <summary>
        /// The first instance becomes Instance; any later copy destroys its own GameObject, so only
        /// one manager survives Awake.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }


        /// =============================================== ///
        /// public functions
        /// =============================================== ///
        public void AddOneFloorSortListDuringInit(int static_tile_set_idx)
        {
            // Lookups by tile-set index find only controllers added here, so each floor must be
            // registered before any sorting call for it.
            MovObjSortListCtrl new_floor = new MovObjSortListCtrl(static_tile_set_idx);
            myTotalSortingLists.Add(new_floor);
        }


        /// <summary>
        /// By default removal searches the previous tile, so call this after the object's tile
        /// fields reflect the move. With need_to_remove_before_sort false, no node is taken out or
        /// added and the object's current list is only re-sorted. With perform_z_value_update
        /// false, z values stay untouched until a later call rewrites them.
        /// </summary>
        public void UpdateSortingOrder(ObjectMovable mov_obj, bool use_pre_tile = true, bool need_to_remove_before_sort = true, bool perform_z_value_update = true)
        {
            MovObjSortNode obj_node = null;
            if (need_to_remove_before_sort == true) {
                // The returned node keeps the object's carried-object list, so anything riding on
                // it moves with it into the new list.
                obj_node = RemoveOneMovObjFromSortList(mov_obj, use_pre_tile);
            }

            // The destination always comes from CurPosTile, even when removal used PrePosTile,
            // which is how an object that crosses floors changes controllers.
            MovObjSortListCtrl target_ctrl = FindSortListCtrlWithSpecificTile(mov_obj.CurPosTile);
            List<MovObjSortNode> target_list = target_ctrl.FindTargetSortingList(mov_obj);
            PrepareTopoSortList(obj_node, target_list, need_to_remove_before_sort);
            PerformTopoSortForList(target_list);
            
            if (perform_z_value_update == true) {
                // Z values are rewritten for the whole floor, not just the touched list, because
                // nested lists take their numbers from their carrier's place in the sequence.
                target_ctrl.UpdateZvalueWithinMyCtrl();
            }
        }


        public MovObjSortNode RemoveOneMovObjFromSortList(ObjectMovable mov_obj, bool use_pre_tile)
        {
            MovObjSortNode mov_obj_node = null;
            // use_pre_tile picks which floor to search: the one the object left, or the one it is
            // on now.
            TileContainer target_tile = (use_pre_tile == true) ? mov_obj.PrePosTile : mov_obj.CurPosTile;
            // An object with no tile yet has no list entry, so a fresh empty node is returned for
            // the caller to insert.
            if (target_tile == null) {
                mov_obj_node = new MovObjSortNode(mov_obj);
                return mov_obj_node;
            }
            
            MovObjSortListCtrl target_ctrl = FindSortListCtrlWithSpecificTile(target_tile);
            mov_obj_node = target_ctrl.RemoveOneMovObj(mov_obj, use_pre_tile);

            // A null from the controller means the object was not found in a list; a fresh node
            // lets the caller go on with insertion anyway.
            if (mov_obj_node == null) {
                mov_obj_node = new MovObjSortNode(mov_obj);
            }
            return mov_obj_node;
        }


        /// =============================================== ///
        /// private functions - topo-sort.data-preparation
        /// =============================================== ///
        private void PrintSortList(List<MovObjSortNode> sort_list)
        {
            string debug_str = "sort list";
            for (int i = 0; i < sort_list.Count; i++)
            {
                string str = ", [ idx: " + i + ", obj: " + sort_list[i].myMovObj.name + ", obj-idx: " + sort_list[i].myMovObj.IndexInCurSortingPlane + "]";
                debug_str += str;
            }
            UnityEngine.Debug.Log(debug_str);
        }


        /// <summary>
        /// Builds the graph the sort walks: each node's myBacksideNodeList gets the nodes of every
        /// object FindAllObjsBehindMe reports. Nodes are looked up by IndexInCurSortingPlane, so
        /// indices must already match list positions, which is why the added node's index is set
        /// right after Add.
        /// </summary>
        private void PrepareTopoSortList(MovObjSortNode target_node, List<MovObjSortNode> cur_sort_list, bool need_to_add_node = true)
        {
            if (need_to_add_node == true)
            {
                cur_sort_list.Add(target_node);
                target_node.myMovObj.IndexInCurSortingPlane = cur_sort_list.Count - 1;
            }

            for (int i = 0; i < cur_sort_list.Count; i++)
            {
                MovObjSortNode cur_node = cur_sort_list[i];
                // Clears edges and visit marks from the previous sort; stale marks would make the
                // sort skip nodes and stale edges could point at nodes that have moved.
                cur_node.ResetTopoSortData();

                List<ObjectMovable> backside_objects = cur_node.myMovObj.FindAllObjsBehindMe();
                foreach (ObjectMovable backside_obj in backside_objects)
                {
                    int idx_in_list = backside_obj.IndexInCurSortingPlane;
                    MovObjSortNode backside_node = cur_sort_list[idx_in_list];
                    // Catches a behind-object whose stored index points at a different node, such
                    // as one indexed in another list; that edge is dropped with an error log.
                    if (backside_obj == backside_node.myMovObj)
                    {
                        cur_node.myBacksideNodeList.Add(backside_node);
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("for obj: " + cur_node.myMovObj.name + ", node at idx:" + idx_in_list + ", obj:" + backside_node.myMovObj.name + " does NOT matched with obj:" + backside_obj.name);
                    }
                }
            }
        }


        private MovObjSortListCtrl FindSortListCtrlWithSpecificTile(TileContainer target_tile)
        {
            // Matches by tile-set index; Find returns null when no controller was registered for
            // that floor.
            return myTotalSortingLists.Find(x => x.MyStaticTileSetIdx == target_tile.StaticTileSetIndex);
        }


        /// <summary>
        /// Copies the nodes out, empties the list and refills it in sorted order, so the same list
        /// object stays referenced by its owner. Final positions are then written back to each
        /// object.
        /// </summary>
        private void PerformTopoSortForList(List<MovObjSortNode> aug_node_list)
        {
            List<MovObjSortNode> input_node_list = new List<MovObjSortNode>();
            for (int i = 0; i < aug_node_list.Count; i++)
            {
                input_node_list.Add(aug_node_list[i]);
            }
            aug_node_list.Clear();

            foreach (MovObjSortNode node in input_node_list)
            {
                // Starting a search from every unvisited node covers objects with no edges as well
                // as separate groups of overlapping objects.
                if (node.hasVisited == false) {
                    TopoSortNode(node, aug_node_list);
                }
            }

            for (int i = 0; i < aug_node_list.Count; i++)
            {
                // Rewriting indices keeps later lookups in PrepareTopoSortList,
                // FindTargetSortingList and RemoveOneMovObj aligned with the new order.
                aug_node_list[i].myMovObj.IndexInCurSortingPlane = i;
            }
        }


        /// <summary>
        /// Depth-first: a node's behind-objects are placed first, then the node is inserted at the
        /// front, so front objects come before what is behind them. Example: A has B behind it;
        /// visiting A visits B, giving [B], then A gives [A, B]. hasVisited stops revisits, so a
        /// cycle ends the recursion instead of looping.
        /// </summary>
        private void TopoSortNode(MovObjSortNode node, List<MovObjSortNode> sorted_list)
        {
            node.hasVisited = true;

            foreach (MovObjSortNode child_node in node.myBacksideNodeList)
            {
                if (child_node.hasVisited == false) {
                    TopoSortNode(child_node, sorted_list);
                }
            }
            
            sorted_list.Insert(0, node);
        }


        /// =============================================== ///
        /// private variables
        /// =============================================== ///
        private List<MovObjSortListCtrl> myTotalSortingLists = new List<MovObjSortListCtrl>();
        /// <summary>
        /// Owns one floor's tree of sort lists: floorObjSortNodeList holds the objects standing on
        /// the floor, and each node's myObjSortNodeList holds the objects it carries.
        /// </summary>
        public class MovObjSortListCtrl
        {
            public List<MovObjSortNode> floorObjSortNodeList = new List<MovObjSortNode>();
            public int MyStaticTileSetIdx { get; private set; }
            
            public MovObjSortListCtrl(int static_tile_set_idx) {
                this.MyStaticTileSetIdx = static_tile_set_idx;
            }

            /// <summary>
            /// Walks the list from last to first, so the front-most entry gets the largest value.
            /// Example: floor list [A, B] with A carrying C gives B=1, A=2, C=3.
            /// </summary>
            public void UpdateZvalueWithinMyCtrl()
            {
                if (floorObjSortNodeList.Count == 0) return;

                float next_z_value = 1;
                for (int i = floorObjSortNodeList.Count - 1; i >= 0; i--)
                {
                    next_z_value = floorObjSortNodeList[i].UpdateZvalue(next_z_value);
                }
            }

            /// <summary>
            /// Descends from the floor list through each carrier's nested list, reading the
            /// hierarchy from its last entry, so that entry must be a floor-level carrier; the walk
            /// ends when it reaches the object itself. Carrier indices come from
            /// IndexInCurSortingPlane and must be current. If the object never appears in its own
            /// hierarchy, this logs an error and returns null.
            /// </summary>
            public List<MovObjSortNode> FindTargetSortingList(ObjectMovable mov_obj)
            {
                if (mov_obj.IsOnFloor == true) {
                    return floorObjSortNodeList;
                }
                
                List<MovObjSortNode> cur_search_list = floorObjSortNodeList;
                
                List<ObjectMovable> carrier_list = mov_obj.GetMyCarrierListHierarchy(false);
                for (int i = carrier_list.Count - 1; i >= 0; i--) {
                    ObjectMovable carrier_obj = carrier_list[i];
                    if (carrier_obj.MyGlobalId == mov_obj.MyGlobalId) {
                        return cur_search_list;
                    }

                    int carrier_idx = carrier_obj.IndexInCurSortingPlane;
                    cur_search_list = cur_search_list[carrier_idx].myObjSortNodeList;
                }
                UnityEngine.Debug.LogError("cannot find sort-list for obj:" + mov_obj.name + ", in floor-sort idx:" + MyStaticTileSetIdx);
                return null;
            }

            /// <summary>
            /// Uses the same descent as FindTargetSortingList, but with the hierarchy for the
            /// previous or current tile. An index of -1 on any entry means that entry is not in a
            /// list, so nothing is removed and null is returned.
            /// </summary>
            public MovObjSortNode RemoveOneMovObj(ObjectMovable mov_obj, bool use_pre_tile)
            {
                List<MovObjSortNode> cur_search_list = floorObjSortNodeList;
                
                List<ObjectMovable> carrier_list = mov_obj.GetMyCarrierListHierarchy(use_pre_tile);
                for (int i = carrier_list.Count - 1; i >= 0; i--) {
                    ObjectMovable carrier_or_the_obj = carrier_list[i];
                    int target_idx = carrier_or_the_obj.IndexInCurSortingPlane;
                    if (target_idx == -1) {
                        return null;
                    }
                    
                    if (carrier_or_the_obj != mov_obj) {
                        cur_search_list = cur_search_list[target_idx].myObjSortNodeList;
                    }
                    else {
                        ObjectMovable matched_obj = cur_search_list[target_idx].myMovObj;
                        if (matched_obj != mov_obj) {
                            UnityEngine.Debug.LogError("wrong index in sort-list. idx:" + target_idx + ", obj_in_list: " + matched_obj + ", obj_to_be_removed: " + mov_obj.name + ", obj-idx: " + mov_obj.IndexInCurSortingPlane);
                            return null;
                        }
                        
                        // Hands back a copy that shares the original node's nested and behind
                        // lists, so carried objects stay attached.
                        MovObjSortNode ret_node = new MovObjSortNode(cur_search_list[target_idx]);
                        cur_search_list.RemoveAt(target_idx);
                        mov_obj.IndexInCurSortingPlane = -1;
                        // Entries after the removed slot shift down one, and renumbering the whole
                        // list keeps indices equal to positions. Example: removing index 1 from
                        // [A, B, C] leaves C at index 1.
                        for (int j = 0; j < cur_search_list.Count; j++) {
                            cur_search_list[j].myMovObj.IndexInCurSortingPlane = j;
                        }
                        return ret_node;
                    }
                }
                UnityEngine.Debug.LogError("cannot find obj " + mov_obj.name + " in floor sorting list");
                return null;
            }
        }


        /// <summary>
        /// A node in both the graph and the tree: myBacksideNodeList holds sort edges rebuilt on
        /// each sort, myObjSortNodeList holds carried objects, and hasVisited marks the node during
        /// one sort.
        /// </summary>
        public class MovObjSortNode
        {
            public ObjectMovable myMovObj;
            public List<MovObjSortNode> myObjSortNodeList;
            public List<MovObjSortNode> myBacksideNodeList = new List<MovObjSortNode>();
            
            public bool hasVisited;


            public MovObjSortNode(ObjectMovable mov_obj)
            {
                myMovObj = mov_obj;
                myObjSortNodeList = new List<MovObjSortNode>();
            }

            /// <summary>
            /// Copies references, not contents, so both nodes share the same two lists.
            /// </summary>
            public MovObjSortNode(MovObjSortNode node)
            {
                myMovObj = node.myMovObj;
                myObjSortNodeList = node.myObjSortNodeList;
                myBacksideNodeList = node.myBacksideNodeList;
                hasVisited = node.hasVisited;
            }

            public void ResetTopoSortData()
            {
                hasVisited = false;
                myBacksideNodeList.Clear();
            }

            /// <summary>
            /// Gives this object the next value, then numbers its carried objects from last to
            /// first, and returns the first unused value so siblings continue after the whole
            /// subtree.
            /// </summary>
            public float UpdateZvalue(float cur_available_z_value)
            {
                float next_available_z_value = cur_available_z_value;
                myMovObj.SetZvalue(next_available_z_value);
                next_available_z_value += 1;

                for (int i = myObjSortNodeList.Count - 1; i >= 0; i--)
                {
                    next_available_z_value = myObjSortNodeList[i].UpdateZvalue(next_available_z_value);
                }
                return next_available_z_value;
            }
        }
    }
}
