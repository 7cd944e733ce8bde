/*
 * Scripts the opening yard scene as a state-driven event. On a fresh start (state -1) it hides the
 * main UI and gate, sets daylight, places two NPCs and starts a self-talk after one second. The
 * ends of NPC dialogues and camera moves advance the state through a camera pan, a fog-covered
 * gift handoff and a gate-button tutorial. Finishing that tutorial sets state 10, which later
 * recoveries treat as finished by just enabling the gate.
 */
using GameEventRelated;
using SoundRelated;
using System;
using UnityEngine;

namespace OpeningRelated {
    // intro
    public class GEventYardTalk : GEventHasDirector {

        [SerializeField] TutorialRelated.TutorialElem_SingleClick tutorialGoHome;
        [SerializeField] InventoryRelated.Item[] itemBambooGifts;
        [SerializeField] SceneRelated.SceneSwitchGateBtn gateBtn;
        [SerializeField] Transform transTuanziPos;
        [SerializeField] Transform transPingpongPos;
        [SerializeField] CameraRelated.CameraMover myCameraMover;

        [SerializeField] Transform transFog;

        /// <summary>
        /// The camera-done subscription here is removed again in OnDestroy.
        /// </summary>
        protected override void Start() {
            if(myCameraMover!=null) myCameraMover.onCameraMotionDoneHandler+=OnCameraMovementIsDone;
            base.Start();
        }

        protected override void OnDestroy() {
            if(myCameraMover != null) myCameraMover.onCameraMotionDoneHandler-=OnCameraMovementIsDone;
            base.OnDestroy();
        }

        /// <summary>
        /// If the opening tutorial isn't done, the state is forced to -1 so that recovery replays
        /// the intro from the start.
        /// </summary>
        protected override void HandleAbnormalSavedStateBeforeRecovery() {
            if(!GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone()) {
                myAttachedEvent.SetThisEventStatusAtEventRecoveryPhase(-1);
            }
        }

        protected override void RecoveryFromGameSaveDataAtStart() {
            transFog.gameObject.SetActive(false);

            if(myAttachedEvent.EventState == -1) {
                MainManager.Instance.SetVisiableMainUI(false, true);
                gateBtn.gameObject.SetActive(false);
                LightRelated.SunLightSystem.Instance.SetSunLightMode(LightRelated.SunLightMode.Daytime);
                MainManager.Instance.LaunchOpeningBgm();
                InitNpcs();
                MainManager.Instance.FreezeCamera();
                // Invoke finds StartSelfTalk by its name string, so renaming the method breaks
                // this call without a compile error.
                Invoke("StartSelfTalk",1f);
            } else if(myAttachedEvent.EventState == 10) {
                gateBtn.gameObject.SetActive(true);
                gateBtn.IsInteractable=true;
            }
        }

        protected override void MyRelevantEventHandling() {

        }

        protected override void OnBubbleDlgDoneFromNPC() {
            int cur_state = myAttachedEvent.EventState;

            // In state 0 the camera pans with no target. In state 3, NPC 4 vanishes behind fog,
            // every bamboo gift is added to the inventory and a self-talk follows after 2 seconds.
            // In state 5 the fog is hidden and the camera pans to the gate.
            switch(cur_state) {
                case 0:
                    myCameraMover.PrepareForCameraMoving(null);
                    break;
                case 3:
                    DlgRelated.NPCListManager.Instance.HideNpc(4, false);
                    transFog.gameObject.SetActive(true);
                    SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.FogPoof, 1f);

                    foreach(var item in itemBambooGifts) {
                        PlayerDataManager.Instance.AddOneItemToInventory(item);
                    }

                    MainManager.Instance.SetVisiableMainUI(false, false);
                    MainManager.Instance.FreezeCamera();
                    Invoke("StartSelfTalk",2f);
                    break;

                case 5:
                    transFog.gameObject.SetActive(false);
                    MainManager.Instance.SetVisiableMainUI(false, false);
                    myCameraMover.PrepareForCameraMoving(gateBtn.transform);
                    break;
                default:
                    break;
            }
        }

        private void StartSelfTalk() {
            myDirector.VirtuallyClickOneNPC(1);
        }

        void InitNpcs() {
            DlgRelated.NPCListManager.Instance.DisableAllNPCsVisually();
            DlgRelated.NPCListManager.Instance.AssignAnimationAndPosToSpecifiedNPC(1, 2, transTuanziPos.position, false, 0,600);
            DlgRelated.NPCListManager.Instance.AssignAnimationAndPosToSpecifiedNPC(4, 3, transPingpongPos.position, true, 0, 600);
        }

        /// <summary>
        /// A camera move finished in state 0 sets state 1 and makes NPC 4 speak, while one in state
        /// 5 starts the gate tutorial.
        /// </summary>
        void OnCameraMovementIsDone(object sender, EventArgs e) {
            switch(myAttachedEvent.EventState) {
                case 0:
                    myAttachedEvent.SetThisEventStatus(1);
                    myDirector.VirtuallyClickOneNPC(4);
                    break;
                case 5:
                    StartGateButtonTutorial();
                    break;
            }
        }

        /// <summary>
        /// A gate click completes the tutorial. Both subscriptions are removed in
        /// OnTutorialGoHomeDone so that later clicks don't fire it again.
        /// </summary>
        void StartGateButtonTutorial() {
            gateBtn.gameObject.SetActive(true);
            gateBtn.IsInteractable=true;
            tutorialGoHome.onTutorialDoneHandler+=OnTutorialGoHomeDone;
            gateBtn.onIamClickedHandler+=tutorialGoHome.OnMyTutorialDone;
            tutorialGoHome.StartMyTutorial(true, false);
        }

        void OnTutorialGoHomeDone(object sender, EventArgs e) {
            gateBtn.onIamClickedHandler -= tutorialGoHome.OnMyTutorialDone;
            tutorialGoHome.onTutorialDoneHandler-=OnTutorialGoHomeDone;

            // State 10 makes later recoveries simply enable the gate button.
            myAttachedEvent.SetThisEventStatus(10);
            
            MainManager.Instance.SetVisiableMainUI(false, false);
        }
    }
}
