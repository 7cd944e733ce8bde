using UnityEngine;

namespace TitleRelated
{
    /// <summary>
    /// a panel with a single text that fades in and out
    /// </summary>
    public class TitlePanelCtrl_FadeText : TitlePanelCtrl_Base
    {
        [SerializeField] protected TitleTextFadeInOutCtrl myTextFadeCtrl;

        #region Unity Callbacks

        public override void SetEnableMyPanel(bool is_enable)
        {
            // Base activates the parent first, so the fade starts on an active object.
            base.SetEnableMyPanel(is_enable);

            if (is_enable)
            {
                myTextFadeCtrl.FadeIn();
            }
            else
            {
                // The base never deactivates on disable, so hiding happens here.
                MyPanelParent.gameObject.SetActive(false);
            }
        }

        #endregion
    }
}
