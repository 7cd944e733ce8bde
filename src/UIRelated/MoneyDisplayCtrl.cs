/*
 * Shows the player's coins and animates changes by sliding the displayed number from the old value
 * to the new one. A coin-change event sets a new target and restarts progress at 0. Update then
 * advances the progress toward 1 each frame and settles on the target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UIRelated
{
    public class MoneyDisplayCtrl : MonoBehaviour
    {
        [SerializeField]
        private float slidingSpeedFactor = 2.0f;

        [SerializeField]
        private Text moneyTxt;

        private int targetCoinValue;

        private int curCoinValue; //keep track of current displayed coin

        private float slideProgress;

        enum WorkPhase { Inactive, Sliding}

        private WorkPhase myWorkPhase;


        private void Start()
        {
            if (PlayerDataManager.Instance != null) PlayerDataManager.Instance.onPlayerCoinChangeHandler += OnMoneyAmountChanged;

            UpdateMoneyDisplay(true);
        }

        private void OnDestroy()
        {
            if (PlayerDataManager.Instance != null) PlayerDataManager.Instance.onPlayerCoinChangeHandler -= OnMoneyAmountChanged;
        }

        private void Update()
        {
            ProcessSlidingValue();
        }

        private void ProcessSlidingValue()
        {
            if (myWorkPhase == WorkPhase.Sliding) {
                // With the default factor of 2, progress goes from 0 to 1 in half a second;
                // MoveTowards lands exactly on 1, so the equality check below is reached.
                slideProgress = Mathf.MoveTowards(slideProgress, 1, Time.deltaTime * slidingSpeedFactor);
                // Example: sliding from 100 to 200 at progress 0.25 shows 125; the cast truncates
                // toward zero.
                int sliding_val = curCoinValue + (int) ( slideProgress * (targetCoinValue - curCoinValue) );
                moneyTxt.text = sliding_val.ToString();

                if (slideProgress == 1) {
                    curCoinValue = targetCoinValue;
                    moneyTxt.text = curCoinValue.ToString();
                    myWorkPhase = WorkPhase.Inactive;
                }
            }
        }


        private void OnMoneyAmountChanged(System.Object sender, System.EventArgs e)
        {
            UpdateMoneyDisplay();
        }

        private void UpdateMoneyDisplay(bool instantly_change_num = false)
        {
            // A change mid-slide first moves curCoinValue to the value on screen, so the next
            // slide starts from there: halfway from 100 to 200 gives 150, and a new total of 120
            // then slides from 150 down to 120.
            if (myWorkPhase == WorkPhase.Sliding) curCoinValue += (int) ( slideProgress * (targetCoinValue - curCoinValue) );
            targetCoinValue = PlayerDataManager.Instance.playerCoin;

            if (instantly_change_num) {
                curCoinValue = targetCoinValue;
                moneyTxt.text = curCoinValue.ToString();
            }
            else {
                slideProgress = 0;
                myWorkPhase = WorkPhase.Sliding;
            }
        }


    } //end of cs class
} //end of namespace
