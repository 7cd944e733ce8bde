/*
 * Coordinates the main UI as a scene singleton. Each panel controller reports its button clicks
 * here. Opening a panel closes the others, shows the background button and freezes MainManager,
 * while clicking an open panel's button or the surroundings closes everything and resumes it.
 * While the screen mask runs, it disables interaction on the CanvasGroup and closes all panels.
 */
using CoinRelated;
using InventoryRelated;
using SoundRelated;
using System;
using UnityEngine;

namespace UIRelated
{
    public class MainUIManager : MonoBehaviour
    {
        public static MainUIManager Instance { get; private set; }

        private CanvasGroup myGroup;
        public MainPanelType CurMainPanelType { get; private set; }

        public PanelCtrl_ItemDetails myItemDetailPanel;
        [SerializeField] private GameObject myBackgroundBtn;

        [SerializeField] private MainPanelCtrlBase[] myMainPanelCtrls;
        [SerializeField] private MoneyDisplayCtrl myMoneyDisplayCtrl;
        [SerializeField] private MainUIBtnAnimCtrl myMainBtnAnimCtrl;
        private MainBtnModeCtrl myMainBtnModeCtrl;
        [SerializeField] private MainUIBtnAnimCtrl myUpperBtnAnimCtrl;
        [SerializeField] private ScreenMaskCtrl scrMaskCtrl;

        public EventHandler onDecoModeChangedHandler;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            scrMaskCtrl.gameObject.SetActive(true);

            // The mode controller is on the same GameObject as the main button animation
            // controller, and IsDecoModeOn reads its state.
            myMainBtnModeCtrl = myMainBtnAnimCtrl.GetComponent<MainBtnModeCtrl>();
        }

        private void Start()
        {
            InitAtStart();
        }

        private void InitAtStart()
        {
            // Each panel is initialised before it is subscribed. All panels are then closed with
            // Inactive, which hides the background button without calling ResumeEverything.
            foreach(var p in myMainPanelCtrls)
            {
                p.Init();
                p.onMyButtonClickedHandler += OnMainPanelButtonClicked;
            }
            TurnOffAllPanelsExceptTheSpecifiedMode(MainPanelType.Inactive);
            CurMainPanelType = MainPanelType.Inactive;

            // The CanvasGroup is fetched before subscribing to the mask events, because those
            // handlers use it.
            myGroup = GetComponent<CanvasGroup>();

            scrMaskCtrl.onMaskingStartHandler += OnScreenMaskingStart;
            scrMaskCtrl.onMaskingDoneHandler += OnScreenMaskingDone;
        }

        private void OnDestroy()
        {
            if (myMainPanelCtrls.Length >= 1)
            {
                foreach (var p in myMainPanelCtrls)
                {
                    // Panels destroyed earlier during teardown compare equal to null, so they are
                    // skipped.
                    if(p == null)
                    {
                        continue;
                    }
                    p.onMyButtonClickedHandler -= OnMainPanelButtonClicked;
                }
            }
            onDecoModeChangedHandler = null;
        }

        private void OnScreenMaskingStart(object sender, EventArgs e)
        {
            myGroup.interactable = false;

            // Inactive closes the panels without resuming MainManager.
            TurnOffAllPanelsExceptTheSpecifiedMode(MainPanelType.Inactive);
        }

        private void OnScreenMaskingDone(object sender, EventArgs e)
        {
            myGroup.interactable = true;
        }

        public void SetVisiableMainUI(bool is_visible, bool is_instant = false)
        {
            myMainBtnAnimCtrl.SetVisible(is_visible, is_instant);
            myUpperBtnAnimCtrl.SetVisible(is_visible, is_instant);
            myMoneyDisplayCtrl.gameObject.SetActive(is_visible);
        }

        private void OnMainPanelButtonClicked(object sender, EventArgs e)
        {
            var _sender = sender as MainPanelCtrlBase;
            // IsPanelOn tells whether this click should close the panel rather than open it.
            OnCertainPanelButtonIsClicked(_sender.MyPanelType, _sender.IsPanelOn);
        }

        public void OnMapNodeButtonIsClicked(int target_sub_id)
        {
            bool is_valid_request = MainManager.Instance.RequestSceneSwitch(target_sub_id);
            // Panels close and the game resumes only when MainManager accepts the switch; a
            // refused request changes nothing here.
            if (is_valid_request)
            {
                SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.OpenGate);

                TurnOffAllPanelsExceptTheSpecifiedMode(MainPanelType.CloseAllAndResume);
            }
        }

        public void OnPanelSurroundingClicked(bool has_sound_efx = true)
        {
            Debug.Log("surrounding is clicked. exiting current ui");
            TurnOffAllPanelsExceptTheSpecifiedMode(MainPanelType.CloseAllAndResume);

            if (has_sound_efx)
            {
                SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.CloseWindow);
            }
        }

        public void OnItemObjClicked(Item item)
        {
            // Passing false always takes the opening path. The detail panel is enabled afterwards
            // because the opening path hides it.
            OnCertainPanelButtonIsClicked(MainPanelType.ItemDetailsOnly, false);
            myItemDetailPanel.TurnOnItemDetailPanelWithBuyButton(item);
        }

        public void OnMovObjDetailInfoBtnClicked(Item item)
        {
            OnCertainPanelButtonIsClicked(MainPanelType.ItemDetailsOnly, false);
            myItemDetailPanel.SmartlySwitchOnOrOffItemDetailPanel(item, false);
        }

        private void OnBuyFailedNotEnoughMoney()
        {
            OnCertainPanelButtonIsClicked(MainPanelType.InsufficientFund, false);
            SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.InsufficientFund);
        }

        private void OnCertainPanelButtonIsClicked(MainPanelType target_panel_type, bool is_target_panel_on)
        {
            // This is set before branching, and the close path resets it to Inactive when the
            // target panel was already on.
            CurMainPanelType = target_panel_type;
            if (is_target_panel_on)
            {
                TurnOffAllPanelsExceptTheSpecifiedMode(MainPanelType.CloseAllAndResume);
                SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.CloseWindow);
                return;
            }

            TurnOffAllPanelsExceptTheSpecifiedMode(target_panel_type);

            foreach (var _panel in myMainPanelCtrls)
            {
                // Every controller with the target type is enabled, so several may open together.
                if (_panel.MyPanelType != target_panel_type)
                {
                    continue;
                }
                _panel.SetEnableMyPanel(true);
            }
            myBackgroundBtn.SetActive(true);
            // Freezing happens only on opening, and ResumeEverything is called only by the
            // CloseAllAndResume path.
            MainManager.Instance.FreezeForMainUIAction();

            SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.OpenWindow);
        }

        private void TurnOffAllPanelsExceptTheSpecifiedMode(MainPanelType panel_type)
        {
            foreach (var _panel in myMainPanelCtrls)
            {
                // The matching panels are left as they are, neither enabled nor disabled.
                if (panel_type == _panel.MyPanelType)
                {
                    continue;
                }
                _panel.SetEnableMyPanel(false);
            }

            // CloseAllAndResume and Inactive both reset the type and hide the background button,
            // but only CloseAllAndResume resumes MainManager. Any other type leaves the background
            // button alone.
            if (panel_type == MainPanelType.CloseAllAndResume)
            {
                CurMainPanelType = MainPanelType.Inactive;

                MainManager.Instance.ResumeEverything();
                myBackgroundBtn.SetActive(false);
            }
            if (panel_type == MainPanelType.Inactive)
            {
                CurMainPanelType = MainPanelType.Inactive;

                myBackgroundBtn.SetActive(false);
            }

            // The item detail panel is hidden on every call, whatever the type.
            myItemDetailPanel.SetEnableMyself(false);
        }

        public void SetActiveBackgroundBtn(bool tobe_active)
        {
            // The call is ignored while no panel is open, so the background button cannot come
            // back over an idle UI.
            if (CurMainPanelType == MainPanelType.Inactive)
            {
                return;
            }

            myBackgroundBtn.SetActive(tobe_active);
        }

        public void TurnOffInventoryPanelAndHideMainUIInDecoMode()
        {
            // Hides the main UI with its animation and closes the panels without resuming
            // MainManager.
            SetVisiableMainUI(false, false);
            TurnOffAllPanelsExceptTheSpecifiedMode(MainPanelType.Inactive);
        }

        public bool IsDecoModeOn { get { return myMainBtnModeCtrl.IsDecoModeOn; } }

        public void OnDecoModeChange()
        {
            // This only raises the event; the mode itself is tracked by the mode controller.
            onDecoModeChangedHandler?.Invoke(this, EventArgs.Empty);
        }
    }
}
