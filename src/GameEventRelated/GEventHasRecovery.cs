using UnityEngine;

namespace GameEventRelated
{
    // simple template to process the situation when an event 
    //  that involves changes to my visual-appearance 
    //      set-up its status

    // warning: sometimes the set-up order is important, so it is 
    //      better to allow all game events are set-up first then 
    //      perform recovery. (prevent other events to modify what 
    //      the earlier recoveried event has just executed)
    public class GEventHasRecovery : MonoBehaviour
    {
        public GameEventSensor myEventSensor;
        public GameSingleEventV3 myAttachedEvent;       // in case we need to do something once the event 
                                                        // is occurred (not only when my status changes)

        #region Built-in events
        protected virtual void Awake()
        {
            // The sensor is optional; without one, only the recovery at Start applies.
            if (myEventSensor != null)
            {
                myEventSensor.onEventConditionSatisfiedHandler += OnRelevantEventStatusChanged;
            }
        }

        // Start is called before the first frame update
        protected virtual void Start()
        {
            // Fix abnormal saved state first so that recovery reads corrected data. Start runs
            // after every Awake in the scene, so every event is set up before this recovery.
            HandleAbnormalSavedStateBeforeRecovery();
            RecoveryFromGameSaveDataAtStart();
        }

        protected virtual void OnDestroy()
        {
            if (myEventSensor != null)
            {
                // Mirrors the subscription in Awake, so the sensor stops calling into a destroyed
                // object.
                myEventSensor.onEventConditionSatisfiedHandler -= OnRelevantEventStatusChanged;
            }
        }
        protected virtual void Update()
        {

        }
        #endregion
        protected virtual void OnRelevantEventStatusChanged(object sender, System.EventArgs e)
        {
            MyRelevantEventHandling();
        }
        /// <summary>
        /// ref_trans must not be null.
        /// </summary>
        protected virtual void SetTransActive(Transform ref_trans, bool ref_value)
        {
            if (ref_trans.gameObject.activeSelf != ref_value)
            {
                ref_trans.gameObject.SetActive(ref_value);
            }
        }
        protected virtual void HandleAbnormalSavedStateBeforeRecovery()
        {

        }
        protected virtual void RecoveryFromGameSaveDataAtStart()
        {

        }
        protected virtual void MyRelevantEventHandling()
        {

        }
    }
}
