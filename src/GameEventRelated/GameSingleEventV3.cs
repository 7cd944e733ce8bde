/*
 * Holds the integer state of one numbered game event on a scene object. On Start the object
 * registers itself with GameEventManager and then runs its recovery blocks, which rewrite listed
 * abnormal states without the global event response. Later changes go through SetThisEventStatus,
 * which notifies the manager, while InitializeEventBySaveData sets the state quietly.
 */
using UnityEngine;

namespace GameEventRelated
{
    public class GameSingleEventV3 : MonoBehaviour
    {
        public int EventID = -1;

        public int EventState { get; private set; }

        [SerializeField] EventSelfAbnormalRecoveryBlock[] myRecoveryBlocks;

        private void Start()
        {
            GameEventManager.Instance.InitializeEvent(this);
            PerformSelfAbnormalRecovery();
        }

        private void PerformSelfAbnormalRecovery()
        {
            if (myRecoveryBlocks == null)
            {
                return;
            }

            if (myRecoveryBlocks.Length == 0)
            {
                return;
            }

            // Blocks are checked in array order against the live state, so changes chain: with
            // blocks 3→4 then 4→5, a state of 3 ends at 5, while in the reverse order it stops at
            // 4.
            foreach (var recoveryblock in myRecoveryBlocks)
            {
                if (this.EventState == recoveryblock.AbnormalState)
                {
                    SetThisEventStatusAtEventRecoveryPhase(recoveryblock.RecoverState);
                }
            }
        }

        public void SetThisEventStatus(int temp_status)
        {
            // Values of -2 and below are refused, which includes the -2 that
            // GameSaveManager.InquireEventStatus returns for an out-of-range id; -1 is accepted.
            if (temp_status <= -2)
            {
                Debug.Log("error: invalid value " + temp_status + " for event id " + EventID);
                return;
            }

            EventState = temp_status;
            Debug.Log("event (" + EventID + "): state set to " + temp_status + ". name: " + name);
            GameEventManager.Instance.UpdateGameProgressByEvent(this);
        }

        public void SetThisEventStatusAtEventRecoveryPhase(int attemp_status)
        {
            Debug.Log("event (" + EventID + ") abnormal recovery phase: state change from " + EventState + " to " + attemp_status);
            EventState = attemp_status;
            GameEventManager.Instance.UpdateEventInGameSaveManagerWithoutTriggeringGlobalEventResponse(this);
        }

        public void InitializeEventBySaveData(int desired_status)
        {
            EventState = desired_status;
            if (GameEventManager.Instance.LogEventLoadStatus)
            {
                Debug.Log("loaded event (" + EventID + ") as " + EventState + ". name:" + name);
            }
        }


    }
}
