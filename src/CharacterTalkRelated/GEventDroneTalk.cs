/*
 * Advances a drone through awakening phases stored as the attached event's state, with a second
 * event holding the in-game day of the last talk. A finished bubble dialog records today's day
 * there if none is stored. On Start and on every day change, once awakePhaseDays[phase] days have
 * passed since that day, the phase goes up by one and the stored day is cleared to -1, so the next
 * phase has to wait for another talk.
 */
using System;
using UnityEngine;

using GameEventRelated;
using DlgRelated;

namespace CharacterTalkRelated
{
    public class GEventDroneTalk : GEventHasDirector
    {
        [SerializeField]
        GameSingleEventV3 eventXdayOfLastTalk;
        [SerializeField]
        int[] awakePhaseDays;

        protected override void Start()
        {
            base.Start();

            if (GameTimer.Instance != null)
            {
                GameTimer.Instance.onXdayChangedHandler += OnXdayChanged;
            }

            CheckAndProceedToNextPhaseOfAwakening();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (GameTimer.Instance != null)
            {
                GameTimer.Instance.onXdayChangedHandler -= OnXdayChanged;
            }
            
        }

        private void OnXdayChanged(object sender, EventArgs e)
        {
            CheckAndProceedToNextPhaseOfAwakening();
        }

        private void CheckAndProceedToNextPhaseOfAwakening()
        {
            int cur_awake_phase = myAttachedEvent.EventState;            
            // A phase of -1 means the drone event has not started.
            if (cur_awake_phase == -1)
            {
                return;
            }

            int x_day_saved = eventXdayOfLastTalk.EventState;
            if (x_day_saved == -1)
            {
                return;
            }

            int x_day = GameTimer.Instance.XdayInGame;
            // Once the phase reaches awakePhaseDays.Length there is no wait left to index, so
            // advancing stops.
            if (cur_awake_phase >= awakePhaseDays.Length)
            {
                Debug.Log("drone awaken phase reached the max level in " + name);
                return;
            }

            int wait_X_day_before_proceedig = awakePhaseDays[cur_awake_phase];
            // Example: phase 1, awakePhaseDays {2, 3} and saved day 10 advances to phase 2 on day
            // 13 or later.
            if (x_day >= x_day_saved + wait_X_day_before_proceedig)
            {
                myAttachedEvent.SetThisEventStatus(cur_awake_phase + 1);
                eventXdayOfLastTalk.SetThisEventStatus(-1);
            }
        }

        protected override void OnBubbleDlgDoneFromNPC()
        {
            // Only a positive stored day is kept; the cleared value -1 lets the next talk record a
            // new day.
            if (eventXdayOfLastTalk.EventState > 0)
            {
                return;
            }

            eventXdayOfLastTalk.SetThisEventStatus(GameTimer.Instance.XdayInGame);
        }
    }
}
