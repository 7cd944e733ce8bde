/*
 * Controls how a placed movable object is drawn: it keeps a facing direction, enables the one
 * EndCtrlNode whose direction matches, and mirrors the object on x when that node asks for it.
 * Every assignment to FacingDirec rebuilds that choice. The chosen end control becomes
 * curObjEndCtrl, which the sorting, height, upper-part and bounce methods act on, so Initialize or
 * a rotation must run before them. Clicks and holds from all end controls are re-raised as this
 * object's own events, while states, sorting and NPC occupancy are passed on to the optional
 * interaction module.
 */
using FastProtoCodes;

using UnityEngine;
using UnityEngine.Rendering; //for sorting group

namespace CustomDecorationRelated {
    public class ObjMovableDisplayCtrl : MonoBehaviour {
        Vector2Int facingDirec = TileUtilities.LeftOutside;
        /// <summary>
        /// Assigning this property, not the field, is what refreshes the visuals.
        /// </summary>
        public Vector2Int FacingDirec { //valid direc: (1, 0)(0, 1)(-1, 0)(0, -1)
            get { return facingDirec; }
            private set {
                this.facingDirec = value;
                UpdateVisualAppearanceWhenDirecChanged();
            }
        }
     
        //check similar attempts in MovableMouseCtrl, these off-sprite components are in charged by ObjMovDisplayCtrl
        ObjMovableEndCtrl curObjEndCtrl;
        [SerializeField] EndCtrlNode[] myEndCtrls;
        [SerializeField] SortingGroup mySortingGroup;
        [SerializeField] ObjMovInteract_Base myInteractCtrl; //mov obj's own logic that may related to pos and states
        public System.EventHandler onValidClickHandler;
        public System.EventHandler onValidHoldHandler;

        void Start() {
            // Subscribing to every node, not just the active one, lets whichever end control is
            // enabled report clicks and holds.
            foreach (var temp_end in myEndCtrls) {
                temp_end.myEndCtrl.onValidClickHandler += OnValidClick;
                temp_end.myEndCtrl.onValidHoldHandler += OnValidHold;
            }
        }
        void OnDestroy() {
            // Clearing the events drops all outside subscribers when this object is destroyed.
            this.onValidHoldHandler = null;
            this.onValidClickHandler = null;
        }
        void OnValidClick(object sender, System.EventArgs e) {
            if (onValidClickHandler != null) {
                // The sender is replaced by this controller, so listeners see the display control
                // rather than the end control.
                onValidClickHandler(this, System.EventArgs.Empty);
            }
        }
        void OnValidHold(object sender, System.EventArgs e) {
            if (onValidHoldHandler != null) {
                onValidHoldHandler(this, System.EventArgs.Empty);
            }
        }
        public void ClockwiseRotateFacingDirec() {
            this.FacingDirec = TileUtilities.ClockwiseRotate(FacingDirec);
        }
        public void Initialize(ObjectMovable base_mov_obj) {
            // Setting the direction here picks curObjEndCtrl and the mirror sign before each end
            // control's Init runs.
            this.FacingDirec = TileUtilities.LeftOutside;

            //deactivate all ctrl, only activate when facing direc get changed.
            foreach (var temp_node in myEndCtrls) {
                temp_node.myEndCtrl.Init();
            }
            // The module gets its owning object before any states are loaded into it.
            myInteractCtrl?.SetMyMovObj(base_mov_obj);
            myInteractCtrl?.LoadMyStatesAs(null);
        }
        public void PlayDuangOnce() {
            curObjEndCtrl.PlayDuangOnce();
        }

        void UpdateVisualAppearanceWhenDirecChanged() {
            //deactivate first
            foreach (var temp_node in myEndCtrls) {
                temp_node.SetEnable(false);
            }

            // A value of 1 keeps the art unmirrored, and a matching node with isNegativeSign flips
            // it to -1. If no node matches, every node stays disabled, the scale resets to 1 and
            // curObjEndCtrl keeps its previous value.
            float sign_x = 1;
            foreach (var temp_node in myEndCtrls) {
                // FacingDirec converts to Vector2 for this comparison, and the first matching node
                // wins.
                if (FacingDirec == temp_node.myDirec) {
                    temp_node.SetEnable(true);
                    this.curObjEndCtrl = temp_node.myEndCtrl;
                    if (temp_node.isNegativeSign) {
                        sign_x = -1;
                    }
                    if (myInteractCtrl != null) {
                        // The collider follows the newly enabled end control.
                        myInteractCtrl.UpdateCollider(curObjEndCtrl);
                    }
                    break;
                }
            }
            this.transform.localScale = new Vector3(sign_x, 1, 1);
        }
        public float CurHeightBias { get; private set; } = 0;
        /// <summary>
        /// Only the z of the sorting group's world position changes; x and y stay where they are.
        /// </summary>
        public void SetHeightBias(float z_height) {
            this.CurHeightBias = z_height;
            Vector3 temp_pos = this.mySortingGroup.transform.position;
            temp_pos.z = z_height;
            this.mySortingGroup.transform.position = temp_pos;
        }
        public void UpdateUpperPartHeightBias(float z_height) {
            curObjEndCtrl.UpdateUpperPartOutterCtrlHeight(z_height);
        }
        public bool HasUpperPartCurrently {
            get { return curObjEndCtrl.HasUpperPart; }
        }
        public int CurSortingOrder { get; private set; } = 0;
        /// <summary>
        /// With skip_layer_name true, which is the default, only the order changes and the layer
        /// name is ignored. The same order and layer go to the interaction module and to the active
        /// end control's outer parts.
        /// </summary>
        public void SetMySortingOrder(int sorting_order, string sorting_layer_name,
            bool skip_layer_name = true) {
            this.CurSortingOrder = sorting_order;
            this.mySortingGroup.sortingOrder = sorting_order;
            if (!skip_layer_name) {
                this.mySortingGroup.sortingLayerName = sorting_layer_name;
            }
            if (myInteractCtrl != null) {
                myInteractCtrl.UpdateSortingOrder(sorting_order, sorting_layer_name, skip_layer_name);
            }
            curObjEndCtrl.UpdateSortingPropertiesOfOutterCtrl(sorting_order, sorting_layer_name, skip_layer_name);
        }

        public void UpdateAppearanceForWallFurnitureWhenCurTileChanged(TileContainer cur_tile) {
            // Wall furniture ignores FacingDirec: the wall side alone picks the mirror sign. When
            // there are at least two nodes, it also enables node 0 on the left wall or node 1
            // otherwise. curObjEndCtrl is not changed here.
            bool tobe_left_wall_forward = cur_tile.MySetHolder.IsOnLeftWall;
            float facing_sign_x = tobe_left_wall_forward ? 1 : -1;
            this.transform.localScale = new Vector3(facing_sign_x, 1, 1);
            if (this.myEndCtrls.Length > 1) {
                int tobe_enable_idx = tobe_left_wall_forward ? 0 : 1;
                int tobe_disable_idx = tobe_left_wall_forward ? 1 : 0;
                // Enable and disable are only called when the node's state actually changes.
                if (!this.myEndCtrls[tobe_enable_idx].IsMyEndCtrlActive) {
                    this.myEndCtrls[tobe_enable_idx].SetEnable(true);
                }
                if (this.myEndCtrls[tobe_disable_idx].IsMyEndCtrlActive) {
                    this.myEndCtrls[tobe_disable_idx].SetEnable(false);
                }
            }
        }

        bool hasAcquiredBiasInY = false;
        float localOrignToGraphicCenterBiasInY;
        /// <summary>
        /// Read from the current end control's parent on first use and kept from then on, so later
        /// direction changes do not refresh it.
        /// </summary>
        public float LocalOrignToGraphicCenterBiasInY { //used in popupWindow
            get {
                if (hasAcquiredBiasInY) {
                    return localOrignToGraphicCenterBiasInY;
                } else {
                    localOrignToGraphicCenterBiasInY = curObjEndCtrl.transform.parent.localPosition.y;
                    hasAcquiredBiasInY = true;
                    return localOrignToGraphicCenterBiasInY;
                }
            }
        }
        /// <summary>
        /// Null when the object has no interaction module.
        /// </summary>
        public int[] MyInteractModuleStates {  //used by bed states
            get {
                if (myInteractCtrl == null) {
                    return null;
                } else {
                    return myInteractCtrl.MyStates;
                }
            }
        }
        public void LoadInteractModuleStates(int[] saved_states) {
            myInteractCtrl?.LoadMyStatesAs(saved_states);
        }
        public void SetOccupiedByNpcAnim(bool is_occupied) {
            myInteractCtrl?.SetOccupiedByNpcAnim(is_occupied);
        }
        /// <summary>
        /// Always reads node 0 and takes that end control's first child as the sprite transform,
        /// whatever direction is active.
        /// </summary>
        public void GetDefaultEndCtrlData(out Vector2[] collider_points, out Transform trans_sprite) {
            ObjMovableEndCtrl temp_end_ctrl = myEndCtrls[0].myEndCtrl;
            collider_points = temp_end_ctrl.GetMyColliderPoints();
            trans_sprite = temp_end_ctrl.transform.GetChild(0);
        }
        public void SetInteractModuleState(int value, int idx) {
            myInteractCtrl?.SetMyStatesValue(value, idx);
        }
    } //class ObjMovableDisplayCtrl


    /// <summary>
    /// Pairs an end control with the facing direction it serves and with whether the object must be
    /// mirrored on x for that direction.
    /// </summary>
    [System.Serializable]
    public class EndCtrlNode {
        public ObjMovableEndCtrl myEndCtrl;
        public Vector2 myDirec;
        public bool isNegativeSign;
        public void SetEnable(bool tobe_enable) {
            myEndCtrl.SetEnable(tobe_enable);
        }
        public bool IsMyEndCtrlActive {
            get { return myEndCtrl.IsMyselfActive; }
        }

    } //class EndCtrlNode
}
