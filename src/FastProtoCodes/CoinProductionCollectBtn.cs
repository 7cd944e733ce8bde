/*
 * A button that follows a scene Transform every frame and raises onBtnTapHandler when ClickCoinBtn
 * is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace FastProtoCodes
{
    public class CoinProductionCollectBtn : MonoBehaviour
    {
        public System.EventHandler onBtnTapHandler;

        private void Update()
        { 
            // Copies the world position each frame, so transPosInScene must be assigned before the
            // first Update.
            this.transform.position = transPosInScene.position;
        }

        public Transform transPosInScene;

        public void ClickCoinBtn()
        {
            onBtnTapHandler?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
