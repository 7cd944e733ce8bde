/*
 * Drives dragging a surface-paper sample from the inventory onto floor, wall or stair surfaces
 * while decoration mode is on. Selecting an item in the inventory spawns a sample that follows the
 * touch above the panel. Closing the panel while holding it freezes the scene and switches to an
 * in-scene drag, where each move raycasts for a matching surface and highlights it. Releasing over
 * a matched surface replaces that surface's paper; otherwise the sample is destroyed with a fog
 * effect. WorkPhase gates every step, Update feeds touch events into it, and placing or retrieving
 * the sample sets it back to Standby.
 */
using System;
using UnityEngine;
using InventoryRelated;
using SpineAnimRelated;
using SoundRelated;
using UIRelated;


namespace CustomDecorationRelated
{
    public class ObjSurfMoveManager : MonoBehaviour
    {
        /// ==================================== ///
        /// Singleton Setup
        /// ==================================== ///
        public static ObjSurfMoveManager Instance { get; private set; }
        /// <summary>
        /// Only the first instance stays registered; duplicates destroy their GameObject.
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


        /// ========================================= ///
        /// Unity inspecter variables
        /// ========================================= ///
        [SerializeField] private LayerMask layerFloorPaper;
        [SerializeField] private LayerMask layerWallPaper;
        [SerializeField] private LayerMask layerStairPaper;
        [SerializeField] private MainPanelCtrl_Inventory inventoryPanelCtrl;
        [SerializeField] private SpineAnimCtrl_Fog sampleFogAnim;
        [SerializeField] private SurfSampleAtScene surfSampleAtScene;


        /// ========================================= ///
        /// Private variables
        /// ========================================= ///
        public SurfSampleAtScene CurSurfSample { get; private set; }
        /// <summary>
        /// Current step of the drag; Update ignores touches in DecoModeOff and Standby.
        /// </summary>
        private WorkPhase myWorkPhase;
        /// <summary>
        /// The surface highlighted on the previous move, kept so its highlighter can be turned off
        /// when the target changes.
        /// </summary>
        private ObjSurfPaper preValidAttemptSurf;
        private ObjSurfPaper curValidAttemptSurf;
        /// <summary>
        /// Sum of touch deltas since the in-scene drag began; it is added to scrObjPosAtFirstMove
        /// to get the sample's screen position.
        /// </summary>
        private Vector2 scrAccDeltaPos = Vector2.zero;
        private Vector2 scrObjPosAtFirstMove = Vector2.zero;


        enum WorkPhase
        {
            DecoModeOff = 0,
            DecoModeOn_Standby = 1,
            DecoModeOn_ObjBeingMoved = 2,
            DecoModeOn_ObjBeingMovedAboveInventoryPanel = 3
        }


        /// ========================================= ///
        /// Initialize upon start
        /// ========================================= ///
        void Start()
        {
            // Both subscriptions are made in Start, so the panel reference and MainUIManager must
            // exist by then.
            inventoryPanelCtrl.onInventoryPanelClosedHandler += OnInventoryPanelClosedWhileHoldingObj;
            MainUIManager.Instance.onDecoModeChangedHandler += OnDecoModeChanged;
        }


        /// ========================================= ///
        /// public functions
        /// ========================================= ///
        // called by UIManager-Inventory
        void OnDecoModeChanged(object sender, EventArgs e)
        {
            if (MainUIManager.Instance.IsDecoModeOn == true)
            {
                myWorkPhase = WorkPhase.DecoModeOn_Standby;
            }
            else
            {
                // Turning deco mode off mid-drag still disposes of the sample. The fog and resume
                // happen when it was in the scene, or when it was above the panel with the panel
                // hidden.
                if (CurSurfSample != null)
                {
                    bool is_to_be_placed_in_scene = (myWorkPhase == WorkPhase.DecoModeOn_ObjBeingMoved);
                    AttemptToRetrieveCurSurfSample(is_to_be_placed_in_scene);
                }
                // Set after the retrieve call, which itself sets Standby, so the final phase is
                // DecoModeOff.
                myWorkPhase = WorkPhase.DecoModeOff;
            }
        }


        /// ========================================= ///
        /// Update while running
        /// ========================================= ///
        void Update()
        {
            ProcessMoveSurfSampleRequest();
        }


        void ProcessMoveSurfSampleRequest()
        {
            if (myWorkPhase == WorkPhase.DecoModeOff) {
                return;
            }
            if (myWorkPhase == WorkPhase.DecoModeOn_Standby) {
                return;
            }
            // Only the first touch is read; other fingers have no effect.
            if (Input.touchCount == 0) {
                return;
            }

            // Touches in the Began, Stationary and Canceled phases fall through with no action.
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (myWorkPhase == WorkPhase.DecoModeOn_ObjBeingMoved) {
                    AttemptToMoveCurSurfSampleInTheScene();
                } 
                else if (myWorkPhase == WorkPhase.DecoModeOn_ObjBeingMovedAboveInventoryPanel) {
                    AttemptToMoveCurSurfSampleAboveInventoryPanel();
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended) {
                if (myWorkPhase == WorkPhase.DecoModeOn_ObjBeingMoved) {
                    AttemptToPlaceCurSurfSample();
                }
                else if (myWorkPhase == WorkPhase.DecoModeOn_ObjBeingMovedAboveInventoryPanel) {
                    // previously in inventory, attempt to hold it back to inventory
                    AttemptToRetrieveCurSurfSample(is_from_scene: false);
                }
            }
        }


        /// <summary>
        /// Runs once as the drag moves from the panel into the scene. It records the sample's
        /// screen position as the origin for accumulated deltas, clears both highlight slots, then
        /// runs one move so the target surface is checked at once.
        /// </summary>
        void AttemptToFirstMoveCurSurfSample()
        {
            scrObjPosAtFirstMove = Camera.main.WorldToScreenPoint(this.CurSurfSample.transform.position);
            scrAccDeltaPos = Vector2.zero;
            preValidAttemptSurf = null;
            curValidAttemptSurf = null;

            CurSurfSample.PlayDuangOnce();
            myWorkPhase = WorkPhase.DecoModeOn_ObjBeingMoved;
            AttemptToMoveCurSurfSampleInTheScene();
        }

        
        /// <summary>
        /// Checks floor, then wall, then stairs, so an item with several of these tags gets the
        /// first match; an item with none logs an error and uses the floor mask.
        /// </summary>
        private LayerMask GetLinkedLayerMaskBasedOnItem(Item selected_item)
        {
            if (selected_item.CheckIfMyTagsContain(ItemTypeTag.FloorPaper)) {
                return layerFloorPaper;
            }
            else if (selected_item.CheckIfMyTagsContain(ItemTypeTag.WallPaper)) {
                return layerWallPaper;
            }
            else if (selected_item.CheckIfMyTagsContain(ItemTypeTag.StairsPaper)) {
                return layerStairPaper;
            }
            UnityEngine.Debug.LogError("layer-mask not defined for " + selected_item.name + ", using floor-paper-layer");
            return layerFloorPaper;
        }

        
        /// <summary>
        /// Moves by accumulated touch deltas rather than the absolute touch point, so the sample
        /// keeps its offset from the finger. Example: origin (100, 200), then deltas (5, 0) and (3,
        /// -2), gives screen point (108, 198).
        /// </summary>
        void AttemptToMoveCurSurfSampleInTheScene()
        {
            Vector2 frm_scr_delta_pos = Input.GetTouch(0).deltaPosition;
            scrAccDeltaPos += frm_scr_delta_pos;
            Vector2 scr_obj_pos = scrObjPosAtFirstMove + scrAccDeltaPos;

            // Depth 10 places the sample 10 units in front of the camera; the ray below is cast up
            // to 30 units on the item's layer only.
            Vector3 world_pos = Camera.main.ScreenToWorldPoint(new Vector3(scr_obj_pos.x, scr_obj_pos.y, 10));
            Ray my_ray = Camera.main.ScreenPointToRay(scr_obj_pos);

            LayerMask layer_to_check = GetLinkedLayerMaskBasedOnItem(CurSurfSample.LinkedItem);
            RaycastHit2D result = Physics2D.GetRayIntersection(my_ray, 30, layer_to_check);

            // The sample moves whether or not a surface is hit; only the highlight and the later
            // placement depend on the hit.
            CurSurfSample.OnlyMoveXYTo(world_pos);

            if (result.collider == null)
            {
                SetCurValidAttemptSurf(null);
                return;
            }
            
            ObjSurfPaper hitted_surf = result.collider.GetComponent<ObjSurfPaper>();
            if (hitted_surf == null)
            {
                UnityEngine.Debug.LogError("hiting something but is not surf: " + result.collider.name);
                SetCurValidAttemptSurf(null);
                return;
            }

            // A hit on the right layer can still be refused by the surface's own type check, which
            // clears the target.
            if (hitted_surf.CheckIfTypeIsMatched(CurSurfSample) == false) {
                UnityEngine.Debug.Log("sample: " + CurSurfSample.LinkedItem + " not matched with " + hitted_surf.name);
                SetCurValidAttemptSurf(null);
                return;
            }

            UnityEngine.Debug.Log("surf " + hitted_surf.name + " is matched and hit");
            SetCurValidAttemptSurf(hitted_surf);
        }


        /// <summary>
        /// Shifts the current target into preValidAttemptSurf and updates the highlighters. The old
        /// one goes off unless it is the same surface, and the new one goes on. Null after null
        /// does nothing, so repeated misses touch no highlighter.
        /// </summary>
        void SetCurValidAttemptSurf(ObjSurfPaper focused_surf)
        {
            preValidAttemptSurf = curValidAttemptSurf;
            curValidAttemptSurf = focused_surf;

            if (curValidAttemptSurf == null) {
                if (preValidAttemptSurf == null) {
                    return;
                }
                preValidAttemptSurf.SetEnableHighlighter(false);
            } else {
                if (preValidAttemptSurf != null && preValidAttemptSurf != curValidAttemptSurf) {
                    preValidAttemptSurf.SetEnableHighlighter(false);
                }
                curValidAttemptSurf.SetEnableHighlighter(true);
            }
        }


        /// <summary>
        /// Above the panel the sample sits right under the touch point, unlike the delta-based
        /// in-scene drag.
        /// </summary>
        void AttemptToMoveCurSurfSampleAboveInventoryPanel()
        {
            Vector2 pos = Input.GetTouch(0).position;
            Vector3 world_pos = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 10));
            CurSurfSample.OnlyMoveXYTo(world_pos);
        }


        /// <summary>
        /// Without a highlighted surface, the release counts as a miss and the sample is retrieved
        /// with fog. Otherwise the surface takes the sample's paper, its highlighter is cleared and
        /// the sample object is destroyed. Both paths end in Standby and resume the scene that was
        /// frozen when the drag entered it.
        /// </summary>
        void AttemptToPlaceCurSurfSample()
        {
            if (curValidAttemptSurf == null) {
                AttemptToRetrieveCurSurfSample(is_from_scene: true);
            }
            else {
                curValidAttemptSurf.ReplaceMyCurSurfPaperWith(CurSurfSample);
                curValidAttemptSurf.SetEnableHighlighter(false);
                Destroy(CurSurfSample.gameObject);
                CurSurfSample = null;
            }

            myWorkPhase = WorkPhase.DecoModeOn_Standby;
            MainManager.Instance.ResumeEverything();
        }


        /// <summary>
        /// Destroys the sample and clears the target. Released from the scene, it always shows fog
        /// and resumes; released above the panel, it does so only when the panel is hidden, so a
        /// release while the panel is shown just removes the sample.
        /// </summary>
        void AttemptToRetrieveCurSurfSample(bool is_from_scene = true)
        {
            if (is_from_scene) {
                SpawnFogAnimAtPos( CurSurfSample.transform.position );
                MainManager.Instance.ResumeEverything();
            }
            else {
                if (inventoryPanelCtrl.IsShown == false) {
                    SpawnFogAnimAtPos( CurSurfSample.transform.position );
                    MainManager.Instance.ResumeEverything();
                }
            }

            Destroy(CurSurfSample.gameObject);
            CurSurfSample = null;
            SetCurValidAttemptSurf(null);
            myWorkPhase = WorkPhase.DecoModeOn_Standby;

            UnityEngine.Debug.Log("surf-sample retrieved. is-from-scene? " + is_from_scene);
        }


        void SpawnFogAnimAtPos(Vector3 fog_pos)
        {
            // The fog is parented to this manager and placed at the sample's last position.
            SpineAnimCtrl_Fog fog = Instantiate(sampleFogAnim, transform);
            fog.transform.position = fog_pos;
            SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.FogPoof, 1f);
        }


        ///  ==================================== ///
        /// functions used by InventorySlot
        ///  ==================================== ///
        public void OnSurfSampleInInventoryPanelIsSelected(Item selected_item)
        {
            // Ignored unless deco mode is idle and a finger is down, so a second selection during
            // a drag cannot replace the held sample.
            if (myWorkPhase != WorkPhase.DecoModeOn_Standby) {
                return;
            }
            if (Input.touchCount == 0) {
                return;
            }
            
            Vector2 pos = Input.GetTouch(0).position;   // used GetTouch
            Vector3 world_pos = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 10));
            
            // The sample is created under the current subscene's object store and given order 1000
            // on the UI_ScreenSpace sorting layer while above the panel; closing the panel moves
            // it to order 900 on Scene.
            Transform parent = HomeDecoManager.Instance.GetObjStoreParentForCurSubscene();
            SurfSampleAtScene new_surf = Instantiate(surfSampleAtScene, parent);

            CurSurfSample = new_surf;
            CurSurfSample.SetMyItem(selected_item);
            CurSurfSample.SetMySortingOrder(1000, "UI_ScreenSpace");
            
            CurSurfSample.OnlyMoveXYTo(world_pos);
            myWorkPhase = WorkPhase.DecoModeOn_ObjBeingMovedAboveInventoryPanel;
        }


        public bool IsHoldingObjAbovePanel
        {
            get { return myWorkPhase == WorkPhase.DecoModeOn_ObjBeingMovedAboveInventoryPanel; }
        }

        /// <summary>
        /// Closing the panel hands the drag from the panel to the scene: the sample switches
        /// sorting layer, the scene freezes and the first in-scene move runs. Closing during any
        /// other phase does nothing.
        /// </summary>
        void OnInventoryPanelClosedWhileHoldingObj(object sender, EventArgs e)
        {
            if (this.myWorkPhase != WorkPhase.DecoModeOn_ObjBeingMovedAboveInventoryPanel) {
                return;
            }

            CurSurfSample.SetMySortingOrder(900, "Scene");
            MainManager.Instance.FreezeEverything();
            AttemptToFirstMoveCurSurfSample();
        }

    }
}
