/*
 * Shows a coin wait-time reminder in the scene and formats the remaining time. Visibility needs
 * both the flag set through SetEnableCoinWaitngTimeReminderText and an active subscene id of 0,
 * and any other subscene hides it. The check reruns on start, on every flag change and when a
 * scene switch is fully masked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CoinRelated
{
    public class CoinWaitTimeInSceneCtrl : MonoBehaviour
    {
        [SerializeField] private Text myText;
        [SerializeField] private GameObject reminderObj;
        private bool IsMyReminderOn;

        private void Start()
        {
            // The handler is subscribed only when the sensor exists, and OnDestroy removes it
            // under the same guard so the sensor holds no handler to a destroyed object.
            if(SceneSwitchSensor.Instance != null)
            {
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler += OnSceneSwitchFullyMasked;
            }
            
            CheckAndShowReminderIfValid();
        }


        private void OnDestroy()
        {
            if (SceneSwitchSensor.Instance != null)
            {
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler -= OnSceneSwitchFullyMasked;
            }
        }
        private void OnSceneSwitchFullyMasked(object sender, System.EventArgs e)
        {
            CheckAndShowReminderIfValid();
        }


        private void CheckAndShowReminderIfValid()
        {
            if (MainManager.Instance.CurActiveSubsceneId != 0)
            {
                SetVisibleReminder(false);
                return;
            }

            SetVisibleReminder(IsMyReminderOn);
        }




        public void SetEnableCoinWaitngTimeReminderText(bool is_enable)
        {
            IsMyReminderOn = is_enable;
            CheckAndShowReminderIfValid();
        }

        private void SetVisibleReminder(bool is_visible)
        {
            // SetActive is skipped when the state already matches.
            if (reminderObj.activeSelf != is_visible)
            {
                reminderObj.SetActive(is_visible);
            }
        }

        public void SetMyXYPos(Vector2 attempt_pos)
        {
            transform.position = attempt_pos;
        }

        public void SetRemainingTime(int hour, int min)
        {
            // Hours appear only when positive: (1,5) gives 1h5m and (0,5) gives 5m. Minutes are
            // not zero-padded.
            if (hour > 0)
            {
                string timeStr = hour.ToString() + "h" + min.ToString() + "m";
                myText.text = timeStr;
            }
            else
            {
                string timeStr = min.ToString() + "m";
                myText.text = timeStr;
            }
        }
    }
}
