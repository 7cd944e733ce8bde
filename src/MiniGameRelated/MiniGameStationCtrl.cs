/*
 * A clickable world object that, when clicked, forwards the click to the mini-game panel's
 * OnMyUIButtonClicked.
 */
using UnityEngine;

using TouchRelated;
using UIRelated;

namespace MiniGameRelated
{
    public class MiniGameStationCtrl : MonoBehaviour, ClickableInterface, InteractableObjBase
    {
        [SerializeField]
        private MainPanelCtrlBase panelMiniGame;
        public void OnClick()
        {
            panelMiniGame.OnMyUIButtonClicked();
        }
    }
}
