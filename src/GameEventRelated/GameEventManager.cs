/*
 * Central point that writes event states into the save manager and passes the change on to
 * registered sensors. UpdateGameProgressByEvent saves first and then asks every sensor whether the
 * event's id concerns it; the other update method only saves. InitializeEvent loads an event's
 * saved status into it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameEventRelated
{
    public class GameEventManager : MonoBehaviour
    {
        [SerializeField]
        bool logEventLoadStatus;
        public bool LogEventLoadStatus { get { return logEventLoadStatus; } }

        public static GameEventManager Instance
        {
            get; private set;
        }

        private List<GameEventSensor> listOfRegisteredSensors;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            // The list is created here, so sensors that register from their own Awake depend on
            // this Awake having run first.
            listOfRegisteredSensors = new List<GameEventSensor>();
            listOfRegisteredSensors.Clear();
        }

        public void UpdateGameProgressByEvent(GameSingleEventV3 triggered_evet)
        {
            SaveLoadRelated.GameSaveManager.Instance.SetEventStatus(triggered_evet.EventID, triggered_evet.EventState);

            // A sensor must not register during this loop, because adding to the list while
            // iterating it throws; a sensor registered twice is notified twice.
            foreach(GameEventSensor current_sensor in listOfRegisteredSensors)
            {
                current_sensor.CheckIfMyResponseIsNeeded(triggered_evet.EventID);
            }
        }

        public void UpdateEventInGameSaveManagerWithoutTriggeringGlobalEventResponse(GameSingleEventV3 triggered_evet)
        {
            SaveLoadRelated.GameSaveManager.Instance.SetEventStatus(triggered_evet.EventID, triggered_evet.EventState);
        }

        public void InitializeEvent(GameSingleEventV3 temp_event)
        {
            int saved_event_status = SaveLoadRelated.GameSaveManager.Instance.InquireEventStatus(temp_event.EventID);
            temp_event.InitializeEventBySaveData(saved_event_status);
        }

        public void RegisterOneEventSensor(GameEventSensor temp_sensor)
        {
            listOfRegisteredSensors.Add(temp_sensor);
        }
    }
}
