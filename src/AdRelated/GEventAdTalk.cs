/*
 * Runs a rewarded-ad conversation with one of several ad NPCs as a state machine held in the
 * attached event's state. When the first bubble dialog finishes, it subscribes to
 * RewardedAdsManager's events and requests an ad. Each outcome moves the state to played, not
 * played, load failed or an error state, then virtually clicks the active NPC so that NPC's dialog
 * for the new state runs. After the post-ad dialog, 300 coins are granted, the play time is saved
 * and the event enters AdCooling. During cooling the NPC is hidden or skipped until GameTimer
 * reports that the refresh is due, and then the event is reset to idle.
 */
using System;
using UnityEngine;
using GameEventRelated;
using DlgRelated;

namespace AdRelated
{
    public class GEventAdTalk : GEventHasDirector
    {
        /// <summary>
        /// Selects which saved time slot in TimeActionIdx the cooldown reads and writes.
        /// </summary>
        public enum AdType
        {
            ParkAd, DroneAd
        }

        /// <summary>
        /// Candidate NPCs for this ad; the first one in array order that is currently active is the
        /// one the event talks through.
        /// </summary>
        [SerializeField]
        int[] AdNpcIds;
        /// <summary>
        /// Passed unchanged to GameTimer.CheckIfNeedToRefresh, together with the time slot, to
        /// decide whether the cooldown is over.
        /// </summary>
        [SerializeField]
        int[] timeToRefreshAd;
        [SerializeField]
        AdType myAdType;

        int myActionIdxForUpdateTimeRecord;

        protected override void Awake()
        {
            // The time slot is resolved before base.Awake runs; any other AdType value leaves it
            // at 0.
            if (myAdType == AdType.ParkAd)
            {
                myActionIdxForUpdateTimeRecord = TimeActionIdx.LastParkAdPlayedTime;
            }
            else if (myAdType == AdType.DroneAd)
            {
                myActionIdxForUpdateTimeRecord = TimeActionIdx.LastDroneAdPlayedTime;
            }

            base.Awake();
        }

        protected override void Start()
        {
            // FindNpcById's result is used without a null check here, so every id must resolve at
            // Start; OnDestroy tolerates missing NPCs.
            for (int i = 0; i < AdNpcIds.Length; i++)
            {
                NPCListManager.Instance.FindNpcById(AdNpcIds[i]).onExtraConditionsBeingCheckedHandler += OnNPCPresenceExtraConditionsBeingChecked;
            }

            if (SceneSwitchSensor.Instance != null)
            {
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler += OnSceneSwitchFullyMasked;
            }

            base.Start();
        }

        protected override void OnDestroy()
        {
            if (NPCListManager.Instance != null)
            {
                for (int i = 0; i < AdNpcIds.Length; i++)
                {
                    NPCDlgCtrlV4 reffered_npc = NPCListManager.Instance.FindNpcById(AdNpcIds[i]);
                    if (reffered_npc == null)
                    {
                        continue;
                    }

                    reffered_npc.onExtraConditionsBeingCheckedHandler -= OnNPCPresenceExtraConditionsBeingChecked;
                }                
            }

            if (SceneSwitchSensor.Instance != null)
            {
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler -= OnSceneSwitchFullyMasked;
            }

            // UnsubscribeToAdEvent dereferences the manager instance, so it needs this check;
            // removing a handler that was never added has no effect.
            if (RewardedAdsManager.Instance != null)
            {
                UnsubscribeToAdEvent();
            }

            base.OnDestroy();
        }

        protected override void HandleAbnormalSavedStateBeforeRecovery()
        {
            // At recovery, any saved mid-conversation state goes to
            // AbNormalStateToReset_BackToAllIdle. AdCooling is reset only when the cooldown has
            // elapsed, and all other states are left untouched.
            switch (myAttachedEvent.EventState)
            {
                default:
                    break;
                case (int)EventStateRangeAdvTalk.ShowingBubbleDlg:
                case (int)EventStateRangeAdvTalk.LoadingAdDuringBubbleDlgShowing:
                case (int)EventStateRangeAdvTalk.AdLoadFailedDuringBubbleDlgShowing:
                case (int)EventStateRangeAdvTalk.ConfirmedPlayAdFromYes_AdPlayed:
                case (int)EventStateRangeAdvTalk.ConfirmedPlayAdFromYes_AdNotPlayed:
                case (int)EventStatusGlobalCommon.UnsolvedErrorState:
                case (int)EventStateRangeAdvTalk.BubbleDlgAfterAdShowed:
                    myAttachedEvent.SetThisEventStatusAtEventRecoveryPhase((int)EventStatusGlobalCommon.AbNormalStateToReset_BackToAllIdle);
                    break;
                case (int)EventStateRangeAdvTalk.AdCooling:
                    if (CheckIfNeedToPrepareAdNpc())
                    {
                        myAttachedEvent.SetThisEventStatusAtEventRecoveryPhase((int)EventStatusGlobalCommon.AbNormalStateToReset_BackToAllIdle);
                    }
                    break;
            }
        }

        protected override void RecoveryFromGameSaveDataAtStart()
        {
            // Still cooling after a reload, so an ad NPC that is still presented gets hidden.
            if (myAttachedEvent.EventState == (int)EventStateRangeAdvTalk.AdCooling)
            {
                CheckAndHideNpc();
            }
        }

        private void OnSceneSwitchFullyMasked(object sender, EventArgs e)
        {
            // Inactive event objects ignore scene switches, as they do NPC presence checks.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // While the screen is fully masked, an elapsed cooldown resets the event to idle;
            // otherwise any ad NPC still on screen is hidden.
            if (myAttachedEvent.EventState == (int)EventStateRangeAdvTalk.AdCooling)
            {
                if (CheckIfNeedToPrepareAdNpc())
                {
                    myAttachedEvent.SetThisEventStatus((int)EventStatusGlobalCommon.AbNormalStateToReset_BackToAllIdle);
                    return;
                }

                CheckAndHideNpc();
            }
        }

        private void CheckAndHideNpc()
        {
            // A value of -1 means no ad NPC is active. An animation id of -1 also returns early
            // without hiding the NPC.
            int cur_npc_id = ActiveAdNpcId;
            if (cur_npc_id != -1)
            {
                if (NpcGlobalManagerV2.Instance.InquireNpcCurAnimId(cur_npc_id) == -1)
                {
                    return;
                }

                Debug.Log("ad already played but npc still presented. hiding npc " + cur_npc_id);
                NPCListManager.Instance.HideNpc(cur_npc_id, false);
            }
        }

        protected override void MyRelevantEventHandling()
        {
            // really nothing to do?
        }


        protected int ActiveAdNpcId
        {
            get
            {
                // The first active id wins; the callers other than CheckAndHideNpc pass the result
                // on without checking for -1.
                for (int i = 0; i < AdNpcIds.Length; i++)
                {
                    int current_npc_id = AdNpcIds[i];
                    if (NpcGlobalManagerV2.Instance.CheckIfNpcIsActive(current_npc_id))
                    {
                        return current_npc_id;
                    }
                }
                return -1;
            }
        }

        protected override void OnBubbleDlgDoneFromNPC()
        {
            switch (myAttachedEvent.EventState)
            {
                // The handlers and the Loading state are set before the request, because each
                // outcome handler acts only from exactly that state.
                case (int)EventStateRangeAdvTalk.ShowingBubbleDlg:
                    RewardedAdsManager.Instance.onAdsShowDoneHandler += OnAdShowDone;
                    RewardedAdsManager.Instance.onAdsShowFailedHandler += OnAdShowFailed;

                    RewardedAdsManager.Instance.onAdLoadFailedHandler += OnAdFailedToInitOrFailedToLoad;
                    RewardedAdsManager.Instance.onAdInitFailedHandler += OnAdFailedToInitOrFailedToLoad;

                    myAttachedEvent.SetThisEventStatus((int)EventStateRangeAdvTalk.LoadingAdDuringBubbleDlgShowing);
                    RewardedAdsManager.Instance.LoadAndPresentAd();

                    break;
                case (int)EventStateRangeAdvTalk.AdCooling:
                    NPCListManager.Instance.HideNpc(ActiveAdNpcId, true);
                    break;
                // Coins appear 1 unit above the NPC, measured before it is hidden; the time is
                // saved before entering AdCooling so the cooldown is counted from this play.
                case (int)EventStateRangeAdvTalk.BubbleDlgAfterAdShowed:
                    PlayerDataManager.Instance.AddCoin(300, GenerateCoinSpawnPos());                   

                    NPCListManager.Instance.HideNpc(ActiveAdNpcId, true);
                    GameTimer.Instance.UpdateLastActionTimeAndSaveIt(myActionIdxForUpdateTimeRecord);
                    myAttachedEvent.SetThisEventStatus((int)EventStateRangeAdvTalk.AdCooling);

                    break;
                default:
                    break;
            }
        }

        private void OnNPCPresenceExtraConditionsBeingChecked(object sender, EventArgs e)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // An idle event is not in progress, so it neither resets nor hides anything.
            if (myAttachedEvent.EventState == (int)EventStatusGlobalCommon.AbNormalStateToReset_BackToAllIdle)
            {
                // this event is not active yet. doesnt matter
                return;
            }

            // NPC presence is checked before the event's own recovery may have run, so the same
            // state mapping is applied here first.
            HandleAbnormalSavedStateBeforeRecovery();
            if (myAttachedEvent.EventState == (int)EventStateRangeAdvTalk.AdCooling)
            {
                // The cast holds because this handler is only attached to NPCDlgCtrlV4 instances,
                // which pass themselves as sender.
                NPCDlgCtrlV4 reffered_npc = (NPCDlgCtrlV4)sender;
                reffered_npc.SetToSkipRegularScheduleForTheCurrentSubscene();
            }
        }

        private bool CheckIfNeedToPrepareAdNpc()
        {
            return GameTimer.Instance.CheckIfNeedToRefresh(myActionIdxForUpdateTimeRecord, timeToRefreshAd, false);
        }

        private void OnAdShowDone(object sender, EventArgs e)
        {
            // Each outcome handler unsubscribes from all four events first, so one request
            // produces exactly one reaction.
            UnsubscribeToAdEvent();

            if (myAttachedEvent.EventState == (int)EventStateRangeAdvTalk.LoadingAdDuringBubbleDlgShowing)
            {
                Debug.Log("Rewarded Ad Completed. Grant a reward");
                myAttachedEvent.SetThisEventStatus((int)EventStateRangeAdvTalk.ConfirmedPlayAdFromYes_AdPlayed);
                
                // The virtual click makes the NPC respond with the dialog for the state just set;
                // the error branch clicks too, so the conversation still ends.
                myDirector.VirtuallyClickOneNPC(ActiveAdNpcId);
            }
            else
            {
                Debug.LogError("Rewarded Ad Completed with an unexpected status " + myAttachedEvent.EventState + " in " + name);
                // UnsolvedErrorState is one of the states that recovery resets to idle.
                myAttachedEvent.SetThisEventStatus((int)EventStatusGlobalCommon.UnsolvedErrorState);
                myDirector.VirtuallyClickOneNPC(ActiveAdNpcId);
            }
        }

        private Vector3 GenerateCoinSpawnPos()
        {
            // The offset lifts the coins 1 unit above the NPC's pivot.
            Vector3 offset_pos = new Vector3(0f, 1f, 0f);
            return NPCListManager.Instance.FindNpcById(ActiveAdNpcId).transform.position + offset_pos;
        }

        /// <summary>
        /// Shared by load failure and by init failure after the last retry; both leave the event in
        /// AdLoadFailedDuringBubbleDlgShowing.
        /// </summary>
        private void OnAdFailedToInitOrFailedToLoad(object sender, EventArgs e)
        {
            UnsubscribeToAdEvent();

            if (myAttachedEvent.EventState == (int)EventStateRangeAdvTalk.LoadingAdDuringBubbleDlgShowing)
            {
                myAttachedEvent.SetThisEventStatus((int)EventStateRangeAdvTalk.AdLoadFailedDuringBubbleDlgShowing);
                myDirector.VirtuallyClickOneNPC(ActiveAdNpcId);
            }
            else
            {
                Debug.LogError("Rewarded Ad Completed with an unexpected status " + myAttachedEvent.EventState + " in " + name);
                myAttachedEvent.SetThisEventStatus((int)EventStatusGlobalCommon.UnsolvedErrorState);
                myDirector.VirtuallyClickOneNPC(ActiveAdNpcId);
            }
        }

        private void OnAdShowFailed(object sender, EventArgs e)
        {
            // Reached on a show failure after a successful load; the NPC then plays the not-played
            // branch.
            UnsubscribeToAdEvent();

            if (myAttachedEvent.EventState == (int)EventStateRangeAdvTalk.LoadingAdDuringBubbleDlgShowing)
            {
                myAttachedEvent.SetThisEventStatus((int)EventStateRangeAdvTalk.ConfirmedPlayAdFromYes_AdNotPlayed);
                myDirector.VirtuallyClickOneNPC(ActiveAdNpcId);
            }
            else
            {
                Debug.LogError("Rewarded Ad failed with an unexpected status " + myAttachedEvent.EventState);
                myAttachedEvent.SetThisEventStatus((int)EventStatusGlobalCommon.UnsolvedErrorState);
                myDirector.VirtuallyClickOneNPC(ActiveAdNpcId);
            }
        }

        /// <summary>
        /// Must mirror the four subscriptions made in OnBubbleDlgDoneFromNPC.
        /// </summary>
        private void UnsubscribeToAdEvent()
        {
            RewardedAdsManager.Instance.onAdsShowDoneHandler -= OnAdShowDone;
            RewardedAdsManager.Instance.onAdsShowFailedHandler -= OnAdShowFailed;

            RewardedAdsManager.Instance.onAdLoadFailedHandler -= OnAdFailedToInitOrFailedToLoad;
            RewardedAdsManager.Instance.onAdInitFailedHandler -= OnAdFailedToInitOrFailedToLoad;
        }
    }
}
