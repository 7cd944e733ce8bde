/*
 * Keeps the handbook reminder marker and a stored game event status in step: status 0 means the
 * reminder is on, -1 means it is off. It registers itself with the handbook panel in Awake so that
 * the panel's Init can call LoadReminderStatus. The reminder is cleared the first time the
 * handbook button is clicked while it is on.
 */
using UnityEngine;

using GameEventRelated;
using UIRelated;

namespace BlogRelated
{
    public class BlogReminderCtrl : MonoBehaviour
    {
        [SerializeField]
        private GameSingleEventV3 myReminderState;

        [SerializeField]
        private MainPanelCtrl_Handbook blogMenuCtrl;

        private bool isOn_HandbookReminder;


        private void Awake()
        {
            blogMenuCtrl.RegisterReminderCtrl(this);
        }

        private void Start()
        {
            if (blogMenuCtrl != null) blogMenuCtrl.onMyButtonClickedHandler += OnHandbookMenuOpened;
        }

        private void OnDestroy()
        {
            if (blogMenuCtrl != null) blogMenuCtrl.onMyButtonClickedHandler -= OnHandbookMenuOpened;
        }

        private void OnHandbookMenuOpened(System.Object sender, System.EventArgs e)
        {
            if (isOn_HandbookReminder) 
                SetEnableHandbookReminder(false);
        }



        public void SetEnableHandbookReminder(bool is_on)
        {
            int tobe_event_status = is_on ? 0 : -1;
            myReminderState.SetThisEventStatus(tobe_event_status);
            isOn_HandbookReminder = is_on;
            blogMenuCtrl.SetEnableReminder(isOn_HandbookReminder);
        }

        /// <summary>
        /// Any stored status other than 0 counts as off and is written back as -1; for example, a
        /// stored 2 becomes -1 after this call.
        /// </summary>
        public void LoadReminderStatus()
        {
            int event_status = GameManagerBtwScenes.Instance.InquireEventStatus(13);
            isOn_HandbookReminder = event_status == 0;
            SetEnableHandbookReminder(isOn_HandbookReminder);
        }


    } //end of cs class
} //end of namespace
