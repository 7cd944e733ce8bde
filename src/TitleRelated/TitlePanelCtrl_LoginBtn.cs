/*
 * After the base enable or disable runs, this login-button panel plays the fade-in animation when
 * enabled and directly deactivates MyPanelParent when disabled.
 */
using UnityEngine;

using UIRelated;

namespace TitleRelated
{
    public class TitlePanelCtrl_LoginBtn : TitlePanelCtrl_Base
    {
        [SerializeField]
        protected MainPanelAnimCtrl myAnimCtrl;

        public override void SetEnableMyPanel(bool is_enable)
        {
            base.SetEnableMyPanel(is_enable);

            if (is_enable)
            {
                myAnimCtrl.StartFadeInOutAnim(true);
            }
            else
            {
                MyPanelParent.SetActive(false);
            }
        }
    }
}
