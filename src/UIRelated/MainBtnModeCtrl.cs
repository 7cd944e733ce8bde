/*
 * Switches the main screen in and out of decoration mode behind a screen mask and sets which main
 * buttons are visible. A click records the direction in myWorkPhase and starts the mask. When the
 * screen is fully covered, the mode is applied; when masking ends, the phase returns to Inactive.
 * Button visibility is recomputed on every mode change and whenever a scene switch has fully
 * masked the screen.
 */
using UnityEngine;

using DlgRelated;

namespace UIRelated
{
    public class MainBtnModeCtrl : MonoBehaviour
    {
        /// <summary>
        /// Indexed by subscene ID; only subscenes marked true show the decoration button.
        /// </summary>
        [SerializeField]
        private bool[] hasDecoModeList = new bool[] { 
            true,   //0 -default room
            true,   //1 -living room
            false,  //2 -hallway
            false   //3 -outdoor
        };

        [SerializeField]
        private GameObject btnMap;
        [SerializeField]
        private GameObject btnHandbook;
        [SerializeField]
        private GameObject btnDecoMode;
        [SerializeField]
        private GameObject btnDecoDone;

        [SerializeField]
        private ScreenMaskCtrl myMaskCtrl;

        enum WorkPhase { Inactive, TurningOnDecoMode, TurningOffDecoMode }
        
        private WorkPhase myWorkPhase = WorkPhase.Inactive;

        public bool IsDecoModeOn { get; private set; } = false;

        private void Start()
        {   
            //setup closed handler for decoration-mode transition panel
            myMaskCtrl.onFullyMaskedHandler += OnDecoModeTransitionFullyMasked;
            myMaskCtrl.onMaskingDoneHandler += OnDecoModeTransitionDone;

            if (SceneSwitchSensor.Instance != null) SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler += OnSceneSwitchFullyMasked;

            //setup default status for button
            SetEnableDecoMode(false);
        }

        private void OnDestroy()
        {
            if (SceneSwitchSensor.Instance != null) SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler -= OnSceneSwitchFullyMasked;
        }


        //Cases: switching map / from ingame-scene back to ending-scene / back to opening scene from ending scene
        private void OnSceneSwitchFullyMasked(System.Object sender, System.EventArgs e)
        {
            CheckAndUpdateMainBtns();
        }




        private void OnDecoModeTransitionFullyMasked(object sender, System.EventArgs e)
        {
            // Masking events that arrive with no pending transition are ignored.
            if (myWorkPhase == WorkPhase.Inactive) return;

            bool is_to_on = myWorkPhase == WorkPhase.TurningOnDecoMode;
            // The mode changes while the mask covers the screen, so the buttons and NPCs switch
            // out of view.
            SetEnableDecoMode(is_to_on);

            NpcGlobalManagerV2.Instance.SetupForDecoMode(is_to_on);
        }

        private void OnDecoModeTransitionDone(object sender, System.EventArgs e)
        {
            if (myWorkPhase != WorkPhase.Inactive) {
                myWorkPhase = WorkPhase.Inactive;
            }
        }



        public void OnClickDecorationMode()
        {
            StartDecoModeTransition(true);
        }
        
        public void OnClickDecorationDone()
        {
            StartDecoModeTransition(false);
        }
        

        private void StartDecoModeTransition(bool is_turning_on)
        {
            // The phase must be set before masking starts, because the fully-masked callback reads
            // it to choose the direction.
            myWorkPhase = is_turning_on ? WorkPhase.TurningOnDecoMode : WorkPhase.TurningOffDecoMode;
            myMaskCtrl.StartMasking_ClearMaskedClear();
            SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.OpenWindow);
        }

        
        private void SetEnableDecoMode(bool is_enable)
        {
            // Set first because CheckAndUpdateMainBtns reads IsDecoModeOn to decide which buttons
            // to show.
            IsDecoModeOn = is_enable;
            MainManager.Instance.SetEnableDecorationMode(is_enable);
            CheckAndUpdateMainBtns();
            MainUIManager.Instance.OnDecoModeChange();

            Debug.Log("setting deco mode to:"+ IsDecoModeOn);
        }


        private void CheckAndUpdateMainBtns()
        {
            int cur_subscene_id = MainManager.Instance.CurActiveSubsceneId;
            // Example: in subscene 2 outside decoration mode, the map and handbook buttons show
            // but the decoration button stays hidden; in decoration mode only the done button
            // shows.
            bool is_deco_for_subscene = hasDecoModeList[cur_subscene_id];

            btnMap.SetActive( !IsDecoModeOn );
            btnHandbook.SetActive( !IsDecoModeOn );
            btnDecoDone.SetActive( IsDecoModeOn );
            btnDecoMode.SetActive( !IsDecoModeOn & is_deco_for_subscene );

        }

    } //end of cs class
} //end of namespace
