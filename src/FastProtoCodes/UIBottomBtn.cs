/*
 * Toggles its assigned window: a click shows it if it is hidden and hides it if it is shown, based
 * on the window's own active flag.
 */
using UnityEngine;
using UnityEngine.Events;

namespace FastProtoCodes
{
    public class UIBottomBtn : MonoBehaviour
    {
        public GameObject btnControlledWindow;

        public void OnBottomBtnClicked()
        {
            btnControlledWindow.SetActive(!btnControlledWindow.activeSelf);
        }
    }
}
