using UnityEngine;

namespace CharacterTalkRelated{
    /// <summary>
    /// This class corresponds to a game event triggered at the beginning of Scene06_OutsideJynnStore.
    /// This is a dialogue of Jumbo and Tiny, which can trigger two dlg branches.
    /// </summary>
    public class GEventGooGooTalk : GameEventRelated.GEventHasDirector {
        // serializable fields
        [SerializeField]
        private DlgRelated.DirectorData myDirectorData;

        // project-related autonumated fields
        private int NpcIdJumbo = 2; // Chara02 CutieJumbo
        private int NpcIdTiny = 3; // Chara03 CutieTiny

        protected override void Start(){
            // ignore recovery process.

            // events are triggered when NPCs are not yet initiated, so we have to pend it until scene switch is completely finished.
            if(SceneSwitchSensor.Instance != null){
                // NPCs are not placed yet when Start runs, so the event's status is decided later,
                // once the scene switch is fully masked.
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler += OnSceneSwitchFullyMasked;
            }

            base.Start();
        }

        protected override void OnDestroy(){
            if(SceneSwitchSensor.Instance != null){
                // Unsubscribes so the sensor singleton, which can outlive this object, stops
                // calling back into a destroyed instance.
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler -= OnSceneSwitchFullyMasked;
            }

            base.OnDestroy();
        }

        protected override void HandleAbnormalSavedStateBeforeRecovery(){
            // Due to the player tweaking the computer's system-clock, the recovery results could be anomalous:
            // once this event can be triggered (i.e., status==0), with the in-game time gone, the event may be stuck at status 0 forever.
            // each particular event may result in a different abnormal effect.
            // Hence it is necessary for each particular game event to implement this function and exceptionalize the recovery result.
            if(myAttachedEvent.EventState == 0){
                // A restored status 0 is pushed back to -1, so the event can't stay triggerable
                // forever. The next fully-masked callback sets it again from where the NPCs
                // actually are.
                myAttachedEvent.SetThisEventStatusAtEventRecoveryPhase(-1);
            }
        }

        /// <summary>
        /// This callback will be fired when to trigger the event by event Sensor.
        /// Let go of any game assets as you desire.
        /// </summary>
        private void OnSceneSwitchFullyMasked(object sender, System.EventArgs e){
            // The sensor fires on every scene switch, but only an active instance updates the
            // event status.
            if(!this.gameObject.activeInHierarchy){
                return; // this event only serves at scene06
            }

            CheckIfBothGoogoosArePresentAndUpdateRelevantEvent();
        }

        private void CheckIfBothGoogoosArePresentAndUpdateRelevantEvent(){
            int outside_store = 2; // I guess it's at scene06

            // check if both googoos are present
            bool has_jumbo = DlgRelated.NpcGlobalManagerV2.Instance.FindWhereTheNpcIsForNow(NpcIdJumbo) == outside_store;
            bool has_tiny = DlgRelated.NpcGlobalManagerV2.Instance.FindWhereTheNpcIsForNow(NpcIdTiny) == outside_store;

            // Status 0 is set only when both NPCs report location outside_store. If either is
            // anywhere else, the status becomes -1.
            if(has_jumbo && has_tiny){
                myAttachedEvent.SetThisEventStatus(0);
            } else {
                myAttachedEvent.SetThisEventStatus(-1);
            }
        }

        /// <summary>
        /// Notice that this is to respond to ANY activated events, NOT restricted to this event.
        /// Caller OnTriggerSensorReminder().
        /// Process the dialogue brunches.
        /// </summary>
        protected override void MyRelevantEventHandling(){ // it must be bare-naked, true-blood name. reflection may occur at runtime.
            // check if we have the right event triggered
            if(myEventSensor.TriggeredEventID != 45){
                // This handler runs for every triggered event, so anything other than event 45 is
                // ignored.
                return;
            }

            // get event status
            int my_status = GameManagerBtwScenes.Instance.InquireEventStatus(45);

            // if 1st-time talk, determine preset dlg brunches (are there any changes?)
            if(my_status == 0){ // check if I really have my dialog

                // update my dlg data
                bool has_launch_box = PlayerDataManager.Instance.GetTheCountsOfCertainItem(23) > 0;
                if(has_launch_box){
                    // Sequence 16's successors are rewritten on each first-time talk: holding item
                    // 23 offers 17 and 18, otherwise only 18. ListOfSeqs needs at least 17
                    // entries.
                    myDirectorData.ListOfSeqs[16].NextSeqIds = new int[]{17 , 18};
                } else {
                    myDirectorData.ListOfSeqs[16].NextSeqIds = new int[]{18};
                }

                Debug.Log("processing dlg brunches. has launch-box?" + has_launch_box.ToString());

            } // end if my_status is 0
        } // end method MyRelevantEventHandling.

    } // end of class
} // end of namespace
