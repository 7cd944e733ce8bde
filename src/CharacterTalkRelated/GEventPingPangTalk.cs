using UnityEngine;


namespace CharacterTalkRelated{
    /// <summary>
    /// This class corresponds to the sauce-recommendation and yuan-yang-guo dialogues, which can trigger several dlg branches.
    /// </summary>
    public class GEventPingPangTalk : GameEventRelated.GEventHasDirector {
        // serializable fields
        [SerializeField]
        private DlgRelated.DirectorData myDirectorData;
        [SerializeField]
        private GameEventRelated.GameSingleEventV3 eventXdayWhenYuanYangGuoIsShared;
        [SerializeField]
        private InventoryRelated.Item itemYuanyangguo;
        [SerializeField]
        private GameEventRelated.GameSingleEventV3 eventXdayWhenRecomendedSauce;
        [SerializeField]
        private InventoryRelated.Item itemRedSauce;
        [SerializeField]
        private InventoryRelated.Item itemYellowSauce;
        [SerializeField]
        private InventoryRelated.Item itemBambooRice;

        private bool hasSubscribedXday = false;

        /// <summary>
        /// States 1 and 2 are waiting for a later day. Resubscribing after a load keeps that expiry
        /// working.
        /// </summary>
        protected override void RecoveryFromGameSaveDataAtStart(){
            CheckSauceRecommendationEvent();

            int my_status = myAttachedEvent.EventState;
            if(my_status == 1 || my_status == 2){
                GameTimer.Instance.onXdayChangedHandler += OnXdayChanged;
                hasSubscribedXday = true; // as long as the timer exists, we will unsubscribe the xday_changed-event
            }
        }

        protected override void OnDestroy(){
            base.OnDestroy();

            if(hasSubscribedXday && GameTimer.Instance != null){
                GameTimer.Instance.onXdayChangedHandler -= OnXdayChanged;
            }
        }

        /// <summary>
        /// Notice that this is to respond to ANY activated events, NOT restricted to this event.
        /// Caller OnTriggerSensorReminder().
        /// Process the dialogue brunches.
        /// </summary>
        protected override void MyRelevantEventHandling(){ // it must be bare-naked, true-blood name. reflection may occur at runtime.
            // check if it's sauce dialog
            int the_event_id = myEventSensor.TriggeredEventID;
            // Event 40 states handled here: 0 on the first talk, 1 for red, 2 for yellow, and 5
            // for a later talk.
            if(the_event_id == 40){
                // get event status
                int my_status = GameManagerBtwScenes.Instance.InquireEventStatus(40);

                // if 1st-time sauce dialog, determine preset dlg brunches (are there any changes?)
                if(my_status == 0){ // check if I really have my dialog

                    // update my dlg data.
                    // This method is supporting dynamical update or to integrate sentences when there are similar dialogs in a dialog-tree.
                    bool has_yellow_chili = PlayerDataManager.Instance.GetTheCountsOfCertainItem(itemYellowSauce.ItemID) > 0;
                    bool has_red_chili = PlayerDataManager.Instance.GetTheCountsOfCertainItem(itemRedSauce.ItemID) > 0;
                    // The choices after sequence 24 are rebuilt from the current inventory each
                    // time. Sequence 27 is always offered.
                    if(has_yellow_chili && !has_red_chili){ // org:no, new:yes
                        myDirectorData.ListOfSeqs[24].NextSeqIds = new int[]{ 26 , 27 }; // "go to yellow" + "nothing"
                    } else if(!has_yellow_chili && has_red_chili){ // org:no, new:yes
                        myDirectorData.ListOfSeqs[24].NextSeqIds = new int[]{ 25 , 27 }; // "go to red" + "nothing"
                    } else if(has_yellow_chili && has_red_chili){
                        myDirectorData.ListOfSeqs[24].NextSeqIds = new int[]{ 25 , 26 , 27 }; // "go to red" + "go to yellow" + "nothing"
                    } else {
                        myDirectorData.ListOfSeqs[24].NextSeqIds = new int[]{ 27 }; // "nothing"
                    }
                    Debug.Log("processing dlg brunches. has yellow?" + has_yellow_chili.ToString() + ", has red?" + has_red_chili.ToString());
                } else if(my_status == 1){
                    // Takes the sauce and stores the day, so CheckSauceRecommendationEvent can
                    // advance the state on a later day.
                    PlayerDataManager.Instance.RemoveOneItemFromInventory(itemRedSauce.ItemID);
                    eventXdayWhenRecomendedSauce.SetThisEventStatus(GameTimer.Instance.XdayInGame);
                    GameTimer.Instance.onXdayChangedHandler += OnXdayChanged;
                    hasSubscribedXday = true; // as long as the timer exists, we will unsubscribe the xday_changed-event
                } else if(my_status == 2){
                    PlayerDataManager.Instance.RemoveOneItemFromInventory(itemYellowSauce.ItemID);
                    eventXdayWhenRecomendedSauce.SetThisEventStatus(GameTimer.Instance.XdayInGame);
                    GameTimer.Instance.onXdayChangedHandler += OnXdayChanged;
                    hasSubscribedXday = true; // as long as the timer exists, we will unsubscribe the xday_changed-event
                } else if(my_status == 5){ // check if it's a repeated talk
                    // Moving to 10 stops this branch from paying out again unless the state
                    // returns to 5.
                    PlayerDataManager.Instance.AddOneItemToInventory(itemBambooRice.ItemID);
                    myAttachedEvent.SetThisEventStatus(10);
                }
            }
            // else if it's cutie yuanyang-guo
            else if(the_event_id == 41){
                // get event status
                int my_status = GameManagerBtwScenes.Instance.InquireEventStatus(41);

                if(my_status == 0){
                    bool has_yuanyangguo = PlayerDataManager.Instance.GetTheCountsOfCertainItem(itemYuanyangguo.ItemID) > 0;
                    if(has_yuanyangguo){
                        // Sequence 37 is offered only while the player holds the item. Sequence 36
                        // is always offered.
                        myDirectorData.ListOfSeqs[35].NextSeqIds = new int[]{ 37 , 36};
                    } else {
                        myDirectorData.ListOfSeqs[35].NextSeqIds = new int[]{ 36 };
                    }
                    Debug.Log("processing dlg brunches. has yuan-yang-guo?" + has_yuanyangguo.ToString());
                } else if(my_status == 1){
                    eventXdayWhenYuanYangGuoIsShared.SetThisEventStatus(GameTimer.Instance.XdayInGame);
                }
            }

        } // 

        private void OnXdayChanged(object sender, System.EventArgs e){
            // This is one-shot: the first day change unsubscribes before checking.
            GameTimer.Instance.onXdayChangedHandler -= OnXdayChanged;
            hasSubscribedXday = false;
            CheckSauceRecommendationEvent();
        }

        private void CheckSauceRecommendationEvent(){
            // once x-days have passed, we have to reset the event.
            int my_status = myAttachedEvent.EventState;
            if(my_status == 1 || my_status == 2){
                int last_xday = eventXdayWhenRecomendedSauce.EventState;
                // The day must be strictly later. Example: recommended on day 7, so on day 8 state
                // 1 becomes 3 and state 2 becomes 4.
                if(GameTimer.Instance.XdayInGame > last_xday){
                    myAttachedEvent.SetThisEventStatus(my_status + 2);
                }
            }
        }
    } // end of class
} // end of namespace
