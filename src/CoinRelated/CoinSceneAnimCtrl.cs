/*
 * Drives a spawned coin popup: it starts hidden with zero alpha, shows one amount in two text
 * fields, and destroys its own GameObject when OnAnimDone runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CoinRelated
{
    public class CoinSceneAnimCtrl : MonoBehaviour
    {
        [SerializeField] private Text coinNum1;
        [SerializeField] private Text coinNum2;

        [SerializeField] private CanvasGroup myCanvasGroup;

        #region Unity Callbacks

        private void Awake()
        {
            myCanvasGroup.alpha = 0;
        }

        #endregion

        /// <summary>
        /// Both texts get the same number, and a negative amount shows with its minus sign.
        /// </summary>
        public void SetCoinNum(int num)
        {
            coinNum1.text = num.ToString();
            coinNum2.text = num.ToString();
        }

        public void OnAnimDone()
        {
            Destroy(gameObject);
        }
    }

}
