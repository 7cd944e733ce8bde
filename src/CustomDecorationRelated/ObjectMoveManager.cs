/*
 * Runs decoration mode as a singleton that moves, places, rotates or retrieves one active movable
 * object. A state machine in myWorkPhase drives it, fed by one touch polled each frame. An object
 * becomes active through one of three public entry points (tap, stationary hold, or picking it
 * from the inventory panel), and all of them need the NoActiveObj phase. While an object is
 * dragged, screen deltas build up from where the drag began and are raycast against the tile mask
 * for that object's furniture type. Accepted tiles snap the object in place, and rejected tiles
 * let it follow the finger. Selecting freezes the game through MainManager, deselecting resumes
 * it, and events report each step to listeners.
 */
using System;
using UnityEngine;

namespace CustomDecorationRelated {
    public class ObjectMoveManager : MonoBehaviour {
        [SerializeField] LayerMask tileLayerFloorFurniture;
        [SerializeField] LayerMask tileLayerCarpet;
        [SerializeField] LayerMask tileLayerWallFurniture;
        [SerializeField] ObjMoveAtSceneUICtrl uiAtSceneCtrl;
        [SerializeField] UIRelated.MainPanelCtrl_Inventory inventoryPanelCtrl;
        [SerializeField] SpineAnimRelated.SpineAnimCtrl_Fog sampleFogAnim;
        [SerializeField] ScrObjCanCarryTable totalCanCarryTable;
        /// <summary>
        /// Assigned in Awake by the first instance; any later instance destroys its own GameObject.
        /// </summary>
        public static ObjectMoveManager Instance { get; private set; }
        public ObjectMovable CurActiveObj { get; private set; }

        /// <summary>
        /// JustSelected reacts only to a touch Began, so Moved and Ended are ignored until a new
        /// touch starts after selection. That new touch can then drag the object or dismiss the
        /// selection.
        /// </summary>
        private enum WorkPhase {
            DecoModeOff,
            DecoModeOn_NoActiveObj,
            DecoModeOn_ObjJustSelected,
            DecoModeOn_ObjSelected,
            DecoModeOn_ObjBeingMoved,
            DecoModeOn_ObjBeingMovedAboveInventoryPanel,
        }
        WorkPhase myWorkPhase= WorkPhase.DecoModeOff;

        public EventHandler onObjMoveStartHandler;
        public EventHandler onObjMoveDoneHandler;
        public EventHandler onObjMovedToNewTileHandler;
        public EventHandler onObjSelectedHandler;
        public EventHandler onObjLostSelectionHandler;

        private void Awake() {

            if(Instance == null) {
                Instance=this;
            } else {
                if(Instance!=this) {
                    Destroy(gameObject);
                }
            }
        }

        // Start is called before the first frame update
        void Start() {
            // subscribe to inventory panel closed event, to hack the placing-obj-in-inventory case
            inventoryPanelCtrl.onInventoryPanelClosedHandler += OnInventoryPanelClosedWhileHoldingObj;

            // subscribe to UI-clicked-deco-btn
            UIRelated.MainUIManager.Instance.onDecoModeChangedHandler += OnDecoModeChange;
        }

        // Update is called once per frame
        void Update() {
            ProcessMovingObjRequest();
        }

        /// <summary>
        /// The drag target is the object's screen position at drag start plus the summed touch
        /// deltas, so the object keeps its offset from the finger. Example: an object at (300,500)
        /// with deltas (+20,-10) and then (+5,0) gives a target of (325,490).
        /// </summary>
        Vector2 scrAccDeltaPos= Vector2.zero;
        Vector2 scrObjPosAtFirstMove= Vector2.zero;
        /// <summary>
        /// curValidAttemptTile is the last tile accepted in this drag, and null means release falls
        /// back to the previous tile or retrieves the object. preFailedAttemptTile caches the last
        /// rejected tile so its placement check is not rerun every frame.
        /// </summary>
        TileContainer curValidAttemptTile;
        TileContainer preFailedAttemptTile;
        void ProcessMovingObjRequest() {
            if(myWorkPhase==WorkPhase.DecoModeOff || myWorkPhase==WorkPhase.DecoModeOn_NoActiveObj) return;
            if(CurActiveObj==null) {
                Debug.LogError("cur-active obj is null");
                return;
            }

            // Frames with zero or several touches are skipped entirely.
            if(Input.touchCount!=1) return;
            if(Input.GetTouch(0).phase == TouchPhase.Began) {
                if(myWorkPhase==WorkPhase.DecoModeOn_ObjJustSelected) {
                    myWorkPhase=WorkPhase.DecoModeOn_ObjSelected;
                }
            } else if(Input.GetTouch(0).phase == TouchPhase.Moved) {
                if(myWorkPhase==WorkPhase.DecoModeOn_ObjSelected) {
                    AttemptToFirstMoveCurActiveObj();
                } else if(myWorkPhase==WorkPhase.DecoModeOn_ObjBeingMoved) {
                    AttemptingToMoveCurActiveObjInTheScene();
                } else if(myWorkPhase==WorkPhase.DecoModeOn_ObjBeingMovedAboveInventoryPanel) {
                    AttemptToMoveCurActiveObjAboveInventoryPanel();
                }
            } else if(Input.GetTouch(0).phase==TouchPhase.Ended) {
                if(myWorkPhase==WorkPhase.DecoModeOn_ObjBeingMoved) {
                    AttemptToConfirmPlacingObj();
                } else if(myWorkPhase==WorkPhase.DecoModeOn_ObjSelected) {
                    // On release while selected, the scene UI's recorded button decides the
                    // action; Inactive or any other value deselects the object.
                    switch(uiAtSceneCtrl.BtnAttempt) {
                        case ObjMoveAtSceneUICtrl.AtSceneButtonAttempt.Rotate:
                            AttemptToRotateCurActiveObj();
                            break;
                        case ObjMoveAtSceneUICtrl.AtSceneButtonAttempt.Retrieve:
                            AttemptToRetrieveCurActiveObj(true);
                            break;
                        case ObjMoveAtSceneUICtrl.AtSceneButtonAttempt.DetialInfo:
                            AttemptToPopupDetailPanel();
                            break;
                        case ObjMoveAtSceneUICtrl.AtSceneButtonAttempt.Inactive:
                        default:
                            AttemptToCancelSelection();
                            break;
                    }
                } else if(myWorkPhase==WorkPhase.DecoModeOn_ObjBeingMovedAboveInventoryPanel) {
                    // Release above the inventory panel passes is_from_scene false, so the spawned
                    // object is destroyed, not self-retrieved.
                    AttemptToRetrieveCurActiveObj(false);
                }
            }
        }

        void AttemptToFirstMoveCurActiveObj() {
            // The start position and accumulators must be reset before the first move call below,
            // which reads them.
            scrObjPosAtFirstMove= Camera.main.WorldToScreenPoint(CurActiveObj.transform.position);
            scrAccDeltaPos=Vector2.zero;
            curValidAttemptTile=null;
            preFailedAttemptTile = null;

            // The phase is set before moving, so the following Moved touches continue the drag
            // through the scene branch.
            myWorkPhase=WorkPhase.DecoModeOn_ObjBeingMoved;

            AttemptingToMoveCurActiveObjInTheScene();

            CurActiveObj.PlayDuang();

            onObjMoveStartHandler?.Invoke(this, EventArgs.Empty);

        }

        void AttemptingToMoveCurActiveObjInTheScene() {
            // The scene buttons stay hidden for the whole drag.
            uiAtSceneCtrl.SetEnableBtn(false, null);

            Vector2 deltaAcc = Input.GetTouch(0).deltaPosition;

            scrAccDeltaPos +=deltaAcc;
            Vector2 dest = scrObjPosAtFirstMove+scrAccDeltaPos;

            // move visually
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(dest.x, dest.y, 10f));

            // The ray starts 40 units in front of the point and points backward over 60 units. It
            // therefore spans from +40 to -20 in z around the finger point, and the layer mask
            // filters what it hits.
            Vector3 basePos = worldPos + Vector3.forward * 40f;
            Ray ray = new Ray(basePos, Vector3.back);
            LayerMask lm = GetLayerMaskBasedOnCurActiveObjType();

            RaycastHit2D rayinfo = Physics2D.GetRayIntersection(ray, 60, lm);
            // With no tile under the finger, the object follows freely and the valid tile is
            // cleared, so a release now falls back.
            if(rayinfo.collider == null) {
                CurActiveObj.VisuallyMoveTo(worldPos, false, false);
                curValidAttemptTile=null;
                return;
            }
            if(rayinfo.collider.tag!="DecoTile") {
                Debug.LogError("hitting something that is not a tile.");
                CurActiveObj.VisuallyMoveTo(worldPos, false, false);
                curValidAttemptTile=null;
                return;
            }

            TileContainer currentTouchedTileContainer = rayinfo.collider.GetComponent<TileContainer>();
            // Over the object's current tile nothing changes this frame: neither the position nor
            // curValidAttemptTile.
            if(CurActiveObj.CurPosTile == currentTouchedTileContainer) {
                return;
            }
            // A tile already rejected in this drag is treated as invalid without asking the object
            // again.
            if(preFailedAttemptTile == currentTouchedTileContainer) {
                CurActiveObj.VisuallyMoveTo(worldPos, false, false);
                curValidAttemptTile=null;
                return;
            }

            // On a rejected tile the object follows the finger, and that tile is cached until the
            // finger reaches another tile.
            bool tileIsOkayToMoveTo = CurActiveObj.CheckIfICanBePlacedOnto(currentTouchedTileContainer);
            if(!tileIsOkayToMoveTo) {
                CurActiveObj.VisuallyMoveTo(worldPos, false, false);
                curValidAttemptTile=null;
                preFailedAttemptTile=currentTouchedTileContainer;                
                return;
            }
            // On an accepted tile the object snaps onto it and listeners hear of the tile change.
            curValidAttemptTile = currentTouchedTileContainer;
            CurActiveObj.AttemptToPlaceMyselfOnto(curValidAttemptTile,true,true,true);
            onObjMovedToNewTileHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Floor is checked before wall, and anything that is neither uses the carpet mask.
        /// </summary>
        LayerMask GetLayerMaskBasedOnCurActiveObjType() {
            if(CurActiveObj.LinkedItem.IsFloorFurniture) return tileLayerFloorFurniture;
            if(CurActiveObj.LinkedItem.IsWallFurniture) return tileLayerWallFurniture;

            return tileLayerCarpet;
        }

        /// <summary>
        /// If no valid tile was reached and the object already has a CurPosTile, it is placed back
        /// there. An object with no CurPosTile is retrieved instead, and the early return skips
        /// re-enabling the buttons. Otherwise the object returns to the Selected phase.
        /// </summary>
        void AttemptToConfirmPlacingObj() {
            if(curValidAttemptTile == null) {
                if(CurActiveObj.CurPosTile != null) {
                    Debug.Log("returning to pre-tile "+CurActiveObj.CurPosTile.TileCoord);
                    CurActiveObj.AttemptToPlaceMyselfOnto(CurActiveObj.CurPosTile, true, true, true);
                    onObjMovedToNewTileHandler?.Invoke(this, EventArgs.Empty);
                } else {
                    AttemptToRetrieveCurActiveObj(true);
                    return;
                }
            }
            uiAtSceneCtrl.SetEnableBtn(true, CurActiveObj);
            myWorkPhase = WorkPhase.DecoModeOn_ObjSelected;
            CurActiveObj.PlayDuang();
            onObjMoveDoneHandler?.Invoke(this,EventArgs.Empty);
        }

        /// <summary>
        /// This uses the absolute touch position instead of accumulated deltas, and no raycast is
        /// made over the panel.
        /// </summary>
        void AttemptToMoveCurActiveObjAboveInventoryPanel() {
            Vector2 scrPos = Input.GetTouch(0).position;
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(scrPos.x, scrPos.y, 10f));
            CurActiveObj.VisuallyMoveTo(worldPos,false,false,true);
        }

        /// <summary>
        /// The phase stays ObjSelected, so the object remains selected after it rotates.
        /// </summary>
        void AttemptToRotateCurActiveObj() {
            uiAtSceneCtrl.ResetButtonAttempt();
            CurActiveObj.AttemptToRotateMyself();
            onObjMovedToNewTileHandler?.Invoke(this,EventArgs.Empty);
        }

        /// <summary>
        /// The detail panel opens, and then the selection is dropped.
        /// </summary>
        void AttemptToPopupDetailPanel() {
            UIRelated.MainUIManager.Instance.OnMovObjDetailInfoBtnClicked(CurActiveObj.LinkedItem);
            AttemptToCancelSelection();
        }

        /// <summary>
        /// is_from_scene false resumes the game only if the inventory panel is hidden.
        /// set_cur_obj_to_null false keeps the reference for callers that still need the object.
        /// </summary>
        void AttemptToCancelSelection(bool is_from_scene =true,bool set_cur_obj_to_null=true) {
            uiAtSceneCtrl.SetEnableBtn(false, null);
            myWorkPhase = WorkPhase.DecoModeOn_NoActiveObj;

            CurActiveObj.SetEnableHighlighter(false);
            
            onObjLostSelectionHandler?.Invoke(this, EventArgs.Empty);

            if(is_from_scene) {
                MainManager.Instance.ResumeEverything();
            } else {
                if(!inventoryPanelCtrl.IsShown) {
                        MainManager.Instance.ResumeEverything();
                }
            }

            if(set_cur_obj_to_null) {
                CurActiveObj= null;
            }
        }

        /// <summary>
        /// The selection is cancelled without clearing CurActiveObj, because the fog position and
        /// the retrieve or destroy steps below still use it. The reference is cleared afterwards.
        /// </summary>
        void AttemptToRetrieveCurActiveObj(bool is_from_scene=true) {
            AttemptToCancelSelection(is_from_scene, false);
            if(is_from_scene) {
                SpawnFogAnimAtPos(CurActiveObj.transform.position);
                CurActiveObj.AttemptToRetrieveMyself();
            } else {
                if(!inventoryPanelCtrl.IsShown) {
                    SpawnFogAnimAtPos(CurActiveObj.transform.position);
                }
                Destroy(CurActiveObj.gameObject);
            }
            CurActiveObj= null;

            myWorkPhase=WorkPhase.DecoModeOn_NoActiveObj;
            Debug.Log("obj retrieved. is-from-scene?"+is_from_scene);
        }

        /// <summary>
        /// Only forwards the check to the serialized can-carry table.
        /// </summary>
        public bool CheckIfTestGridTypeCanBeCarriedByCarrierGridType(CarryGridType test_grid_type, CarryGridType carrier_grid_type) {
            return totalCanCarryTable.CheckIfCanBeCarried(test_grid_type, carrier_grid_type);
        }

        private void OnDecoModeChange(object sender, EventArgs e) {
            bool to_enable = UIRelated.MainUIManager.Instance.IsDecoModeOn;
            SetEnableDecoMode(to_enable);
        }

        /// <summary>
        /// Turning mode on resets the phase to NoActiveObj. Turning it off re-places an object that
        /// has a tile and deselects it. An object without a tile is retrieved, counting as
        /// from-scene only mid-drag, so an object held over the panel is destroyed.
        /// </summary>
        void SetEnableDecoMode(bool is_enable) {
            if(is_enable) {
                myWorkPhase=WorkPhase.DecoModeOn_NoActiveObj;
                CurActiveObj=null;
            } else {
                if(CurActiveObj!=null) {
                    if(CurActiveObj.CurPosTile != null) {
                        CurActiveObj.AttemptToPlaceMyselfOnto(CurActiveObj.CurPosTile, false, true, true);
                        AttemptToCancelSelection();
                    } else {
                        bool is_from_scene = myWorkPhase == WorkPhase.DecoModeOn_ObjBeingMoved;
                        AttemptToRetrieveCurActiveObj(is_from_scene);
                    }
                }

                myWorkPhase=WorkPhase.DecoModeOff;
            }
        }

        /// <summary>
        /// A tap is accepted only when nothing is active. It freezes the game and shows the scene
        /// buttons for the object.
        /// </summary>
        public void OnOneObjectAtSceneIsSelected(ObjectMovable selected_obj) {
            if(myWorkPhase!= WorkPhase.DecoModeOn_NoActiveObj) return;

            CurActiveObj = selected_obj;
            CurActiveObj.SetEnableHighlighter(true);

            myWorkPhase = WorkPhase.DecoModeOn_ObjJustSelected;
            uiAtSceneCtrl.SetEnableBtn(true,CurActiveObj);

            MainManager.Instance.FreezeEverything();
            onObjSelectedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A hold skips the Selected phase and starts a drag at once, with the buttons hidden.
        /// </summary>
        public void OnOneObjectAtSceneStationaryHold(ObjectMovable held_obj) {
            if(myWorkPhase != WorkPhase.DecoModeOn_NoActiveObj) return;

            Debug.Log("obj holding validated.");
            CurActiveObj= held_obj;
            CurActiveObj.SetEnableHighlighter(true);
            uiAtSceneCtrl.SetEnableBtn(false, null);

            MainManager.Instance.FreezeEverything();
            
            onObjSelectedHandler?.Invoke(this, EventArgs.Empty);
            
            AttemptToFirstMoveCurActiveObj();
        }

        /// <summary>
        /// A touch is needed to place the spawned object. The prefab is instantiated under the
        /// current subscene's store parent and initialized before it is first moved.
        /// </summary>
        public void OnOneObjectInInventoryPanelIsSelected(InventoryRelated.Item selected_item) {
            if(myWorkPhase!= WorkPhase.DecoModeOn_NoActiveObj) return;
            if(Input.touchCount==0) return;

            Vector2 scrPos = Input.GetTouch(0).position;
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(scrPos.x, scrPos.y, 10f));

            ObjectMovable movObjPrefab = InventoryRelated.ItemPoolManager.Instance.GetOneMovableObjectByID(selected_item.ItemID);
            Transform objStoreParent = InventoryRelated.HomeDecoManager.Instance.GetObjStoreParentForCurSubscene();
            ObjectMovable newMovObj= Instantiate(movObjPrefab,objStoreParent);
            newMovObj.Init();
            newMovObj.SetSortingProperties(null, true);
            
            CurActiveObj = newMovObj;
            CurActiveObj.VisuallyMoveTo(worldPos, false, false, true);

            myWorkPhase = WorkPhase.DecoModeOn_ObjBeingMovedAboveInventoryPanel;
            uiAtSceneCtrl.SetEnableBtn(false, null);
        }

        public bool IsHoldingObjAbovePanel => myWorkPhase == WorkPhase.DecoModeOn_ObjBeingMovedAboveInventoryPanel;
        /// <summary>
        /// Closing the panel while holding an object moves it into the scene. The item is removed
        /// from the inventory, the object gets a global id, its panel sorting is reverted, and a
        /// normal scene drag starts from its current position.
        /// </summary>
        void OnInventoryPanelClosedWhileHoldingObj(object sender,EventArgs e) {
            if(myWorkPhase!= WorkPhase.DecoModeOn_ObjBeingMovedAboveInventoryPanel) return;

            PlayerDataManager.Instance.RemoveOneItemFromInventory(CurActiveObj.LinkedItem.ItemID);

            InventoryRelated.HomeDecoManager.Instance.AllocateGlobalIdAndAddToAtSceneList(CurActiveObj);

            CurActiveObj.SetSortingProperties(null, false);
            
            MainManager.Instance.FreezeEverything();

            AttemptToFirstMoveCurActiveObj();

            onObjSelectedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The fog animation is instantiated as a child of this manager and plays the FogPoof
        /// sound.
        /// </summary>
        void SpawnFogAnimAtPos(Vector3 fog_pos) {
            var fog = Instantiate(sampleFogAnim,transform);
            fog.transform.position=fog_pos;
            SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.FogPoof, 1f);
        }
    }
}
