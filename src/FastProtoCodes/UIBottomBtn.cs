using UnityEngine;
using UnityEngine.Events;

namespace FastProtoCodes
{
    public class UIBottomBtn : MonoBehaviour
    {
        public GameObject btnControlledWindow;

        public void OnBottomBtnClicked()
        {
            bool temp_b = !btnControlledWindow.activeSelf;
            btnControlledWindow.SetActive(temp_b);
        }
    }
}
