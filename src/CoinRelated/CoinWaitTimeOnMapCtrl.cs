/*
 * Map marker for coin production that switches between a waiting display and a ready display and
 * formats the remaining wait time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CoinRelated
{
    public class CoinWaitTimeOnMapCtrl : MonoBehaviour
    {
        [SerializeField] private Text myText;
        [SerializeField] private GameObject coinWaitObj;
        [SerializeField] private GameObject coinReadyObj;

        public void SetIsCoinReady(bool is_ready, bool is_visible = true)
        {
            // A hidden marker overrides is_ready and turns both displays off. Otherwise exactly
            // one of the two is active.
            if (!is_visible)
            {
                coinReadyObj.SetActive(false);
                coinWaitObj.SetActive(false);
                return;
            }

            coinReadyObj.SetActive(is_ready);
            coinWaitObj.SetActive(!is_ready);
        }
        public void SetRemainingTime(int hour, int min)
        {
            // Uses the same format as the in-scene reminder: (2,30) gives 2h30m and (0,30) gives
            // 30m.
            if(hour > 0)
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
