/*
 * Drives the bedding shown on a placed bed: four ints in MyStates hold the pillow, quilt and flag
 * item ids plus an NPC occupancy slot, and LoadBeddingObjs turns the first three into paired front
 * and back BeddingObj instances. InitMyStates seeds the ids from the bedding table's defaults for
 * the linked item. RecoveryAtStart and SetMyStatesValue rebuild the objects from the current
 * states. SetOccupiedByNpcAnim hides the quilt and flag slots while an NPC animation occupies the
 * bed. Decoration mode changes arrive through the MainUIManager event: turning the mode on shows
 * all three slots again, and turning it off re-hides slots 1 and 2 if the bed is still occupied.
 */
using FastProtoCodes;
using InventoryRelated; //ScrObjBeddingTable
using UnityEngine;
namespace CustomDecorationRelated {
    public class ObjMovInteract_Bed : ObjMovInteract_NonDecoBtn {
        [SerializeField] Transform transCenterFront;
        [SerializeField] Transform transCenterBack;
        [SerializeField] ScrObjBeddingTable scrBeddingTable;
        /// <summary>
        /// Indexed like MyStates, but only slots 0 to 2 ever receive objects: front copies are
        /// parented under transCenterFront and back copies under transCenterBack.
        /// </summary>
        BeddingObj[] curBeddingObjsFront;
        BeddingObj[] curBeddingObjsBack;

        protected override void Start() {
            base.Start();
            // Unsubscribed in OnDestroy, where the null check covers the manager being destroyed
            // first.
            UIRelated.MainUIManager.Instance.onDecoModeChangedHandler += OnDecoModeChanged;
        }
        void OnDestroy() {
            if (UIRelated.MainUIManager.Instance != null) UIRelated.MainUIManager.Instance.onDecoModeChangedHandler -= OnDecoModeChanged;
        }
        protected override void InitMyStates() {
            if (hasInitialized) { //prevent the second time invocation, the child cls could also invoke this fucntion first.
                return;
            }
            hasInitialized = true;

            // Slot 3 is not bedding; LoadBeddingObjs requires exactly four entries and only walks
            // slots 0 to 2.
            MyStates = new int[4];
            int pillow_id; int quilt_id; int flag_id;
            scrBeddingTable.GetDefaultBeddingItemIdsFromBedItem(
                    MyMovObj.LinkedItem, out pillow_id, out quilt_id, out flag_id);
            MyStates[0] = pillow_id;
            MyStates[1] = quilt_id;
            MyStates[2] = flag_id;
            MyStates[3] = -1; //for npc occupation state

            //init for curBeddingObjs 
            curBeddingObjsFront = new BeddingObj[4]; //4 states
            curBeddingObjsBack = new BeddingObj[4]; //4 states
            for (int k = 0; k < 4; k++) {
                curBeddingObjsFront[k] = null;
                curBeddingObjsBack[k] = null;
            }
            LoadBeddingObjs();
        }
        protected override void RecoveryAtStart() {
            base.RecoveryAtStart();
            LoadBeddingObjs();
            // Reapplied after loading so that freshly spawned quilt and flag objects follow the
            // saved occupancy.
            SetOccupiedByNpcAnim(IsOccupiedByNpcAnim);
        }
        void OnDecoModeChanged(object sender, System.EventArgs e) {
            if (UIRelated.MainUIManager.Instance.IsDecoModeOn) {
                //This could be called at first, even if start() haven't executed yet
                for (int k = 0; k < 3; k++) {
                    // Slot 3 never holds an object, so only the three bedding slots are shown.
                    SetVisibleCurBeddingObj(k, true);
                }
            } else {
                if (IsOccupiedByNpcAnim) { //because the idx == -1 state has already been hidden
                    SetVisibleCurBeddingObj(1, false);
                    SetVisibleCurBeddingObj(2, false);
                }
            }
        }
        void SetVisibleCurBeddingObj(int bedding_idx, bool tobe_visible) {
            if (curBeddingObjsFront[bedding_idx] != null) {
                curBeddingObjsFront[bedding_idx].gameObject.SetActive(tobe_visible);
            }
            if (curBeddingObjsBack[bedding_idx] != null) {
                curBeddingObjsBack[bedding_idx].gameObject.SetActive(tobe_visible);
            }
        }
        public override void SetOccupiedByNpcAnim(bool is_occupied) {
            base.SetOccupiedByNpcAnim(is_occupied);
            // Before InitMyStates the bedding arrays do not exist, so only the base state is
            // recorded here; the visibility is applied later by RecoveryAtStart or
            // SetMyStatesValue.
            if (hasInitialized) {
                bool tobe_visible = !IsOccupiedByNpcAnim;
                SetVisibleCurBeddingObj(1, tobe_visible);
                SetVisibleCurBeddingObj(2, tobe_visible);
            }
        }
        public override void SetMyStatesValue(int value, int idx) {
            base.SetMyStatesValue(value, idx);
            // Changing any slot, including slot 3, reloads all bedding, while slots whose id did
            // not change keep their objects.
            LoadBeddingObjs();
            SetOccupiedByNpcAnim(IsOccupiedByNpcAnim);
        }
        void LoadBeddingObjs() {
            if (MyStates.Length != 4) {
                Debug.LogError(MyMovObj.name + " # of states: " + MyStates.Length + " does NOT met bed required count.");
            } else {
                for (int k = 0; k < 3; k++) {
                    int state_value = MyStates[k];
                    BeddingObj old_obj_front = curBeddingObjsFront[k];
                    BeddingObj old_obj_back = curBeddingObjsBack[k];

                    // -1 means no bedding in this slot.
                    if (state_value == -1) { //remove bedding, by destroying the objs
                        if (old_obj_front != null) {
                            Destroy(old_obj_front.gameObject);
                        }
                        if (old_obj_back != null) {
                            Destroy(old_obj_back.gameObject);
                        }
                    } else {
                        // Only the front object's LinkedItemId is compared, and the back object is
                        // always replaced together with it. Example: if slot 1 holds 5 and the
                        // front quilt has id 5, nothing happens; setting slot 1 to 7 destroys both
                        // quilt copies and spawns the id-7 pair.
                        if (old_obj_front == null || state_value != old_obj_front.LinkedItemId) {
                            // The pool is asked by id and side, with true used for the front copy
                            // and false for the back.
                            BeddingObj new_obj_prefab_front = ItemPoolManager.Instance.GetBeddingObjByItemIdAndSide(state_value, true);
                            BeddingObj new_obj_prefab_back = ItemPoolManager.Instance.GetBeddingObjByItemIdAndSide(state_value, false);
                            if (old_obj_front != null) {
                                Destroy(old_obj_front.gameObject);
                            }
                            if (old_obj_back != null) {
                                Destroy(old_obj_back.gameObject);
                            }
                            //by here we have confirmed that the value is new
                            BeddingObj new_obj_front = Instantiate(new_obj_prefab_front, this.transCenterFront);
                            BeddingObj new_obj_back = Instantiate(new_obj_prefab_back, this.transCenterBack);
                            // Zeroing the local position puts each copy exactly on its anchor
                            // transform.
                            new_obj_front.transform.localPosition = Vector3.zero;
                            new_obj_back.transform.localPosition = Vector3.zero;
                            curBeddingObjsFront[k] = new_obj_front;
                            curBeddingObjsBack[k] = new_obj_back;
                        }
                    }
                }
            }
        }

    } //class
} //name space
