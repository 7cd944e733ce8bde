/*
 * Registers this object's position as the coin spawn point at start. On every deco-mode change it
 * passes the current mode and the same position to the coin production manager. Start assumes both
 * singleton instances already exist.
 */
using UnityEngine;

namespace CoinRelated
{
    public class CoinSpawnPlaceCtrl : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            CoinProductionManager.Instance.SetCoinSpawnPos(transform.position);
            UIRelated.MainUIManager.Instance.onDecoModeChangedHandler += OnDecoModeChanged;
        }

        private void OnDecoModeChanged(object sender, System.EventArgs e)
        {
            bool is_in_deco_mode = UIRelated.MainUIManager.Instance.IsDecoModeOn;
            CoinProductionManager.Instance.RespondToDecoModeChange(is_in_deco_mode, transform.position);
        }

    }
}
