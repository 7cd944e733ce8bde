using SceneRelated;
using UnityEngine;
using UnityEngine.UI; 
using CoinRelated;
using CameraRelated; 
using CustomDecorationRelated;
using InventoryRelated;
using SoundRelated;
using TutorialRelated;
using GameEventRelated;
using UIRelated;
using DlgRelated;

namespace OpeningRelated
{
    /// <summary>
    /// Drives the opening home-scene tutorial chain. Each step subscribes to a tutorial's done
    /// event plus the UI event that completes it, removes both when done, then starts the next
    /// step. The order is coin pick, deco mode, backpack, furniture, camera move, map, map node.
    /// </summary>
    public class GEventHomeTalk : GEventHasDirector
    {
        [SerializeField] CoinProductionManager coinManager;
        [SerializeField] Transform transCoinPos, transTuanziPos;

        [SerializeField] TutorialElem_SingleClick tutorialCollectCoin;
        [SerializeField] TutorialElem_SingleClick tutorialOpenMap;
        [SerializeField] MainPanelCtrlBase panelMap;
        [SerializeField] TutorialElem_SingleClick tutorialSelectMapNode;
        [SerializeField] MapNodeBtn mapNodeBtn;
        [SerializeField] TutorialElem_SingleClick tutorialStartDecoMode;
        [SerializeField] TutorialElem_SingleClick tutorialOpenBackpack;
        [SerializeField] MainPanelCtrl_Inventory panelInventory;
        [SerializeField] TutorialElem_SingleClick tutorialTakeoutFurniture;
        [SerializeField] CameraMover myCameraMover;

        [SerializeField] SceneSwitchGateBtn gateBtn;

        [SerializeField] TileContainer[] tilesNearTuanziAtTutorial;

        [SerializeField] Button btnBag, btnDeco, btnMap, btnBook;

        protected override void Start()
        {
            #region data registration
            // The sensor may be absent, so subscriptions are null-guarded, and OnDestroy mirrors
            // them.
            if (SceneSwitchSensor.Instance != null)
                SceneSwitchSensor.Instance.onSceneSwitchDoneHandler += OnSwitchingToThisScene;

            if (myCameraMover != null)
                myCameraMover.onCameraMotionDoneHandler += OnCameraMovementIsDone;
            #endregion
            // Handlers are attached before base.Start, so callbacks raised during base start-up
            // are received.
            base.Start();
        }

        protected override void OnDestroy()
        {
            if (SceneSwitchSensor.Instance != null)
                SceneSwitchSensor.Instance.onSceneSwitchDoneHandler -= OnSwitchingToThisScene;

            if (myCameraMover != null)
                myCameraMover.onCameraMotionDoneHandler -= OnCameraMovementIsDone;

            base.OnDestroy();
        }

        protected override void HandleAbnormalSavedStateBeforeRecovery()
        {
            // An unfinished opening tutorial is rewound to SleepToPlantReady, whatever state was
            // saved.
            if (!GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone())
            {
                this.myAttachedEvent.SetThisEventStatusAtEventRecoveryPhase((int)EStatus.SleepToPlantReady);
            }
        }

        protected override void RecoveryFromGameSaveDataAtStart()
        {
            // Rebuilds the opening's start: gate hidden, only Tuanzi shown in the wake-up pose,
            // nearby tiles unusable, camera frozen, main UI hidden, map and book disabled.
            if (this.myAttachedEvent.EventState == (int)EStatus.SleepToPlantReady)
            {
                // for opening tutorial only
                // turn off gate for sure
                this.gateBtn.gameObject.SetActive(false);

                InitNpcs();

                // clicking behavior: disable all tiles near tuanzi's starting animation.
                SetEnableTilesNearTuanzi(false);

                // ui stuff - navi & title & bottom-panel
                // and camera, to be safe.
                MainManager.Instance.FreezeCamera();
                MainManager.Instance.SetVisiableMainUI(false, false);

                this.btnMap.interactable = false;
                this.btnBook.interactable = false;
            }
        }

        protected override void MyRelevantEventHandling() 
        {
        }

        void InitNpcs()
        {
            // Every NPC is hidden first, so only Tuanzi is visible afterwards.
            NPCListManager.Instance.DisableAllNPCsVisually();
            NPCListManager.Instance.AssignAnimationAndPosToSpecifiedNPC((int)VirtualNpcDepot.Person.Tuanzi
                                , NpcAnims.npcWakeUpInit, transTuanziPos.position, is_negative_sign: true);
        }
        #region Virtual Code
        // the virtual event below is overriden because this event has a tutorial slot between
        // bubble-dlg close and camera-motion begin.
        protected override void OnBubbleDlgDoneFromNPC()
        {
            // EventState picks which tutorial follows the finished bubble dialogue. The raw values
            // 5 and 0 are compared directly, and states without a case start no tutorial.
            switch (this.myAttachedEvent.EventState)
            {
                case 5:
                    StartDecoModeTutorial();
                    break;
                case 0:
                    StartPickCoinTutorial();
                    break;
                case (int)EStatus.StartDecoYardDone:
                    StartOpenMapTutorial();
                    break;
                case (int)EStatus.PlantToWorkReady:
                    StartBlogZeroPage();
                    break;
            }
        }
        #endregion

        void OnSwitchingToThisScene(object sender, System.EventArgs e)
        {
            // Inactive instances ignore scene switches.
            if (this.gameObject.activeInHierarchy == false)
                return;

            // do not omit, this will restore npc from saved state.
            // this instruction is here, we shall believe its ordering is after scene-awake() method.
            // it was put at scene-awake(), but scene-awake() seems to called after main-manager.start().
            if (this.myAttachedEvent.EventState == (int)EStatus.SleepToPlantReady)
            {
                // Uses the same NPC index 1 as StartNextTalk.
                myDirector.VirtuallyClickOneNPC(1);
            }

            // for sure (the handling listens to event-state so it's ok).
            if (GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone())
            {
                // turn on gate
                this.gateBtn.gameObject.SetActive(true);
            }

        }

        void StartBlogZeroPage()
        {
            // 1. start blog manager.
            // 2. at manager, after restoring day_zero blog, animatedly await picked blog item to book.
            // 3. (blog manager handling) after delivering to book, directly close blog to normal page.
            // 4. pretend this as one of click events, ask for next scripted dlg.

            BlogRelated.BlogActivationManager.Instance.StartDayZeroBlog();

            // One-shot: the handler removes itself before advancing the talk.
            BlogRelated.BlogActivationManager.Instance.onNewBlogAnimToBookDoneInBlogManagerHandler += 
                OnNewBlogAnimToBookDone;
        }

        void OnNewBlogAnimToBookDone(object sender, System.EventArgs e)
        {
            // off subscription
            BlogRelated.BlogActivationManager.Instance.onNewBlogAnimToBookDoneInBlogManagerHandler -=
                OnNewBlogAnimToBookDone;

            // Set before the delayed StartNextTalk, so the director already sees
            // ClosingBlogPageShown.
            this.myAttachedEvent.SetThisEventStatus((int)EStatus.ClosingBlogPageShown);
            // Invoke looks StartNextTalk up by name, so renaming it breaks these delayed calls
            // without a compile error.
            Invoke("StartNextTalk", 0.5f);
        }

        #region tutorial part - open backpack, start deco, change furniture, change home input
        void StartDecoModeTutorial()
        {
            #region data registration
            this.tutorialStartDecoMode.onTutorialDoneHandler += OnTutorialStartDecoModeDone;
            // Toggling deco mode completes this step directly.
            UIRelated.MainUIManager.Instance.onDecoModeChangedHandler
                                               += this.tutorialStartDecoMode.OnMyTutorialDone;
            #endregion
            MainManager.Instance.FreezeCamera();
            // deco mode tutorial - bubble is done (event will set up), now start tutorial
            tutorialStartDecoMode.StartMyTutorial(use_resume_when_done: false);
        }
        void OnTutorialStartDecoModeDone(object sender, System.EventArgs e)
        {
            // off subscription
            tutorialStartDecoMode.onTutorialDoneHandler -= OnTutorialStartDecoModeDone;
            UIRelated.MainUIManager.Instance.onDecoModeChangedHandler
                                               -= this.tutorialStartDecoMode.OnMyTutorialDone;

            StartOpenBackpackTutorial();
        }

        void StartOpenBackpackTutorial()
        {
            tutorialOpenBackpack.onTutorialDoneHandler += OnOpenBackpackDone;
            panelInventory.onMyButtonClickedHandler += tutorialOpenBackpack.OnMyTutorialDone;
            // Scrolling stays off until the furniture step ends, so the first slot stays where its
            // highlight is taken.
            this.panelInventory.SetEnableScrollable(false);
            // open backpack tutorial - at this state given highlight, clicking backpack btn will 
            // trigger events below.
            tutorialOpenBackpack.StartMyTutorial(use_resume_when_done: false);
        }

        void OnOpenBackpackDone(object sender, System.EventArgs e)
        {
            // off subscription
            tutorialOpenBackpack.onTutorialDoneHandler -= OnOpenBackpackDone;
            panelInventory.onMyButtonClickedHandler -= tutorialOpenBackpack.OnMyTutorialDone;
            StartTakeoutFurnitureTutorial();
        }

        void StartTakeoutFurnitureTutorial()
        {
            this.tutorialTakeoutFurniture.onTutorialDoneHandler += OnTakeoutFurnitureDone;
            ObjectMoveManager.Instance.onObjSelectedHandler += tutorialTakeoutFurniture.OnMyTutorialDone;
            // The highlight rect comes from the inventory's first slot when the step starts.
            this.tutorialTakeoutFurniture.SetScreenSpaceRect(this.panelInventory.GetRectOfFirstSlot());

            tutorialTakeoutFurniture.StartMyTutorial(use_resume_when_done: false, use_deco_guide: true);
        }

        void OnTakeoutFurnitureDone(object sender, System.EventArgs e)
        {
            // off subscription
            this.tutorialTakeoutFurniture.onTutorialDoneHandler -= OnTakeoutFurnitureDone;
            ObjectMoveManager.Instance.onObjSelectedHandler -= tutorialTakeoutFurniture.OnMyTutorialDone;

            this.panelInventory.SetEnableScrollable(true);

            // camera move only when deco-mode is turned off.
            MainUIManager.Instance.onDecoModeChangedHandler += OnFirstTakeoutDecoModeTurnOff;
        }

        void OnFirstTakeoutDecoModeTurnOff(object sender, System.EventArgs e)
        {
            // off one-off handling
            MainUIManager.Instance.onDecoModeChangedHandler -= OnFirstTakeoutDecoModeTurnOff;

            // enable tutorial clicking behavior - set is-usable true for tiles near tuanzi start anim
            SetEnableTilesNearTuanzi(true);

            InitNpcs();

            // disable bag and deco buttons
            btnBag.interactable = false;
            btnDeco.interactable = false;

            // record camera is moving (no other events can be triggered).
            this.myAttachedEvent.SetThisEventStatus((int)EStatus.CameraMoving);

            // freeze everything
            MainManager.Instance.FreezeEverything();
            this.myCameraMover.PrepareForCameraMoving();
        }

        /// <summary>
        /// everything is handled by event class itself, nothing to be done.
        /// Except: status jump from camera-move-ready to collect-bubble ready,
        /// should be treated as talk start.
        /// </summary>
        void OnCameraMovementIsDone(object sender, System.EventArgs e)
        {
            // Camera motions in any other state are ignored here.
            if (this.myAttachedEvent.EventState == (int)EStatus.CameraMoving)
            {
                StartNextTalk();
            }
        }
        #endregion

        #region  tutorial part - collect coin
        void StartPickCoinTutorial()
        {
            #region Data Registration
            // this is only triggered after tuanzi's first script/event at opening, coin manager should be 
            // turned on at this moment.
            coinManager.SetEnableCoinProduction(true, true);

            tutorialCollectCoin.onTutorialDoneHandler += OnTutorialCollectCoinDone;
            coinManager.onCoinPickedHandler += this.tutorialCollectCoin.OnMyTutorialDone;
            #endregion

            // Read after coin production is enabled, so the pointer sits on the current spawn
            // position.
            transCoinPos.position = coinManager.CoinSpawnPos;

            tutorialCollectCoin.StartMyTutorial(false);
        }

        /// <summary>
        /// Below two methods are both listening to one same event - on coin picked! but they
        /// are executed following a one by one order.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTutorialCollectCoinDone(object sender, System.EventArgs e)
        {
            // off subscription
            tutorialCollectCoin.onTutorialDoneHandler -= OnTutorialCollectCoinDone;
            coinManager.onCoinPickedHandler -= this.tutorialCollectCoin.OnMyTutorialDone;

            // 1
            myAttachedEvent.SetThisEventStatus((int)EStatus.CollectYuanbaoDone);

            // 2
            // tutorial also respond to this event, so (must be after all event-handling-above)
            MainManager.Instance.FreezeEverything();
            // Waits 1 s before asking for the next script; the method is invoked by name.
            Invoke("StartNextTalk", 1f);
        }
        void StartNextTalk()
        {
            // unfreeze is also called so must set it before dlg ctrl.
            MainManager.Instance.FreezeEverything();
            MainUIManager.Instance.OnPanelSurroundingClicked(true);
            // notify director to proceed to next script.
            myDirector.VirtuallyClickOneNPC(1);
        }
        #endregion

        #region  tutorial part - open-map & map-node
        void StartOpenMapTutorial()
        {
            #region data registration
            this.tutorialOpenMap.onTutorialDoneHandler += OnTutorialOpenMapDone;
            this.panelMap.onMyButtonClickedHandler += tutorialOpenMap.OnMyTutorialDone;

            // Unlocks all four main buttons: bag and deco were disabled for the camera step, map
            // and book at recovery.
            btnMap.interactable = true;
            btnBook.interactable = true;
            btnBag.interactable = true;
            btnDeco.interactable = true;
            #endregion 
            tutorialOpenMap.StartMyTutorial(false);
        }

        void OnTutorialOpenMapDone(object sender, System.EventArgs e)
        {
            // off subscription
            tutorialOpenMap.onTutorialDoneHandler -= OnTutorialOpenMapDone;
            this.panelMap.onMyButtonClickedHandler -= tutorialOpenMap.OnMyTutorialDone;

            StartMapNodeTutorial();
        }

        void StartMapNodeTutorial()
        {
            #region
            this.tutorialSelectMapNode.onTutorialDoneHandler += OnTutorialSelectMapNodeDone;
            this.mapNodeBtn.onMapNodeClickedHandler += tutorialSelectMapNode.OnMyTutorialDone;
            #endregion

            tutorialSelectMapNode.StartMyTutorial(false);
        }

        void OnTutorialSelectMapNodeDone(object sender, System.EventArgs e)
        {
            // off subscription in this class.
            tutorialSelectMapNode.onTutorialDoneHandler -= OnTutorialSelectMapNodeDone;
            this.mapNodeBtn.onMapNodeClickedHandler -= tutorialSelectMapNode.OnMyTutorialDone;

            // do nothing but register event state.
            // wait for further click at map-node (and that node may need more tutorials).
            myAttachedEvent.SetThisEventStatus((int)EStatus.Opening1Done);
        }
        
        #endregion

        #region helper methods
        void SetEnableTilesNearTuanzi(bool tobe_enable)
        {
            // An empty array changes nothing.
            foreach (var one_tile in tilesNearTuanziAtTutorial)
            {
                one_tile.SetIsUsable(tobe_enable);
            }
        }
        #endregion
    }
}
