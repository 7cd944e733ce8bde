using UnityEngine;
using UnityEngine.UI;

namespace FastProtoCodes
{
    public class TopUIInfoShowingManager : MonoBehaviour
    {
        public Text CoinNumText;
        // Start is called before the first frame update
        void Start()
        {
            //----for coin num change---
            PlayerDataManager.Instance.onPlayerCoinChangeHandler += onDataChangeUpdateShowingBar;
            // Shows the current value at once instead of waiting for the first change event.
            UpdateCoinNumShowing();
        }

        //===Coin num change===
        private void onDataChangeUpdateShowingBar(object sender, System.EventArgs e)
        {
            // Runs on every coin change reported by PlayerDataManager.
            UpdateCoinNumShowing();
        }

        private void UpdateCoinNumShowing()
        {
            CoinNumText.text = PlayerDataManager.Instance.playerCoin.ToString();
        }

    }
}
