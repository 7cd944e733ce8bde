/*
 * Handbook panel with a reminder marker whose state comes from a registered BlogReminderCtrl. Init
 * loads the reminder status, so the reminder controller must have registered first.
 */
using UnityEngine;
using UnityEngine.UI;

using BlogRelated;

namespace UIRelated
{
    public class MainPanelCtrl_Handbook : MainPanelCtrlBase
    {
        [SerializeField]
        private GameObject myReminderMarker;

        private BlogReminderCtrl myReminderCtrl;

        public override void Init()
        {
            myReminderCtrl.LoadReminderStatus();
            base.Init();
        }

        public void RegisterReminderCtrl(BlogReminderCtrl reminder_ctrl)
        {
            myReminderCtrl = reminder_ctrl;
        }

        public void SetEnableReminder(bool is_enable)
        {
            // Skips SetActive when the marker already matches.
            if (myReminderMarker.activeSelf != is_enable)
            myReminderMarker.SetActive(is_enable);
        }

    } //end of cs class
} //end of namespace
