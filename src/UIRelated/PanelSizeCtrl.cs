/*
 * Shrinks the panel uniformly when DesiredHeight would exceed DesiredHeightPercentage of the
 * screen height measured in 640-wide units; it never enlarges the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UIRelated
{
    public class PanelSizeCtrl : MonoBehaviour
    {
        [SerializeField]
        private float DesiredHeight = 550f;
        [SerializeField]
        private float DesiredHeightPercentage = .4f;

        // Start is called before the first frame update
        void Start()
        {
            InitializeDetailedPanelSize();
        }

        // methods-----------------------
        private void InitializeDetailedPanelSize()
        {
            float width = Screen.width;
            float height = Screen.height;
            // On 1080x1920: 640/1080*1920 = 1137.8, and times 0.4 gives 455.1, which is below 550,
            // so the scale becomes 455.1/550 = 0.83. On 1080x2340 the value is 554.7, and the
            // panel keeps its scale.
            float adapted_height = 640f / width * height * DesiredHeightPercentage;

            if (DesiredHeight <= adapted_height) //keep original scale
            {
                return;
            }

            float adapted_scale = adapted_height / DesiredHeight;
            this.transform.localScale = Vector3.one * adapted_scale;
        }
    }
}
