/*
 * Serializable event-state checks. EventCondition compares an event's current status from
 * GameManagerBtwScenes with DesiredStatus, and useInequal flips the result; an EventID left at -1
 * logs an error and fails. EventSelfAbnormalRecoveryBlock pairs a state with the state to recover
 * to.
 */
using System;
using UnityEngine;

namespace GameEventRelated
{
    [Serializable]
    public class EventCondition
    {
        public bool useInequal;

        public int EventID = -1;
        public int DesiredStatus = -1;

        public EventCondition(GameSingleEventV3 temp_event)
        {
            EventID = temp_event.EventID;
            DesiredStatus = temp_event.EventState;
        }

        public bool CheckIfConditionIsMatched()
        {
            if (EventID == -1)
            {
                Debug.LogError("event id is -1 in event condition");
                return false;
            }

            int cur_state = GameManagerBtwScenes.Instance.InquireEventStatus(EventID);
            bool result = (DesiredStatus == cur_state);

            if (!useInequal)
            {
                return result;
            }
            return !result;
        }

    }

    [Serializable]
    public class EventSelfAbnormalRecoveryBlock
    {
        public int AbnormalState = -1;
        public int RecoverState = -1;
    }
}
