/*
 * Watches chosen events and raises onEventConditionSatisfiedHandler when one of them is set to one
 * of its desired values. GameEventManager calls CheckIfMyResponseIsNeeded with each updated event
 * id, and the sensor records that id for TriggeredEventID, reads the event's current status and
 * fires on the first match.
 */
using System;
using UnityEngine;

namespace GameEventRelated
{
    public class GameEventSensor : MonoBehaviour
    {
        [Serializable]
        public struct WatchEventCondition
        {
            /// <summary>
            /// Example: eventID 5 with desiredConditions {2, 3} fires when event 5 is updated to 2
            /// or 3.
            /// </summary>
            public int eventID;
            public int[] desiredConditions;
        }

        public WatchEventCondition[] eventWatchList;

        private int triggeredEventID;

        public event EventHandler onEventConditionSatisfiedHandler;

        public int TriggeredEventID { get { return triggeredEventID; } }

        private void Awake()
        {
            // Registers in Awake, so GameEventManager.Instance must already exist at that point.
            RegisterMyself();
        }

        public void RegisterMyself()
        {
            // A sensor with an empty watch list is never registered and so never notified.
            if (eventWatchList.Length == 0)
            {
                return;
            }
            GameEventManager.Instance.RegisterOneEventSensor(this);
        }

        private void CheckIfAnyOfMyWatchConditionIsMet()
        {
            bool are_all_conditions_met = true;

            foreach(WatchEventCondition current_watch_data in eventWatchList)
            {
                if (current_watch_data.desiredConditions.Length == 0)
                {
                    are_all_conditions_met = false;
                    continue;
                }
                 
                int current_event_id = current_watch_data.eventID;
                int cur_event_status = -1;

                cur_event_status = GameManagerBtwScenes.Instance.InquireEventStatus(current_event_id);

                bool matched = true;
                foreach (int desired_cond in current_watch_data.desiredConditions)
                {
                    // "=="
                    if (desired_cond == cur_event_status)
                    {
                        matched = false;
                        break;
                    }
                }

                if (matched)
                {
                    continue;
                }
                else
                {
                    are_all_conditions_met = false;
                    break;
                }
            }

            if (!are_all_conditions_met)
            {
                onEventConditionSatisfiedHandler?.Invoke(this, EventArgs.Empty);
            }
        }

        public void CheckIfMyResponseIsNeeded(int triggered_event_id)
        {
            // Recorded before matching, so handlers can read which event caused the notification.
            triggeredEventID = triggered_event_id;

            foreach (WatchEventCondition current_watch_data in eventWatchList)
            {
                if (current_watch_data.eventID != triggered_event_id)
                {
                    continue;
                }

                int cur_event_status = GameManagerBtwScenes.Instance.InquireEventStatus(triggered_event_id);

                for (int i = 0; i < current_watch_data.desiredConditions.Length; i++)
                {
                    int desired_cond = current_watch_data.desiredConditions[i];

                    if (cur_event_status == desired_cond)
                    {
                        onEventConditionSatisfiedHandler?.Invoke(this, EventArgs.Empty);
                        // Returning here limits each call to one notification, even if the event
                        // id appears in several watch entries.
                        return;
                    }
                }
            }
        }
    }
}
