/*
 * Base for main panels that fade in and out and are tied to a button. Enabling swaps the button
 * sprite, activates the panel parent and starts the fade-in. Disabling starts the fade-out, and
 * the parent is deactivated only when the anim controller reports the hidden state, which requires
 * Init to have hooked that event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UIRelated
{
    public class MainPanelCtrlBase : MonoBehaviour
    {
        public MainPanelType MyPanelType;

        [SerializeField]
        protected GameObject MyPanelParent;

        [SerializeField]
        protected Image btnImage;

        [SerializeField]
        protected  Sprite btnImageUnclicked;

        [SerializeField]
        protected  Sprite btnImageClicked;

        [SerializeField]
        protected MainPanelAnimCtrl myPanelAnimCtrl;

        /// <summary>
        /// Starts true, so a first SetEnableMyPanel(true) does nothing until the panel has been
        /// turned off.
        /// </summary>
        public bool IsPanelOn { get; protected set;} = true;

        public System.EventHandler onMyButtonClickedHandler;

        public System.EventHandler onPanelFadeOutAnimDoneHandler;


        public virtual void Init()
        {
            if (myPanelAnimCtrl != null) myPanelAnimCtrl.onHiddenAnimDoneHandler += OnHiddenAnimDone;
        }

        protected virtual void OnDestroy()
        {
            if (myPanelAnimCtrl != null) myPanelAnimCtrl.onHiddenAnimDoneHandler -= OnHiddenAnimDone;
        }

        public virtual void SetEnableMyPanel(bool tobe_enable)
        {
            if (IsPanelOn == tobe_enable) return;

            IsPanelOn = tobe_enable;

            if (btnImage!= null) btnImage.sprite = IsPanelOn ? btnImageClicked : btnImageUnclicked;

            if (tobe_enable) MyPanelParent.SetActive(true);

            myPanelAnimCtrl.StartFadeInOutAnim(tobe_enable);
        }

        private void OnHiddenAnimDone(System.Object sender, System.EventArgs e)
        {
            OnPanelFadeOutAnimDone();
        }

        /// <summary>
        /// Follows the animation rather than IsPanelOn, so the two can differ while a fade is
        /// running.
        /// </summary>
        public bool IsShown { get { return myPanelAnimCtrl.IsShown; } }


        protected virtual void OnPanelFadeOutAnimDone()
        {
            MyPanelParent.SetActive(false);
            onPanelFadeOutAnimDoneHandler?.Invoke(this, System.EventArgs.Empty);
        }


        
        public virtual void OnMyUIButtonClicked()
        {
            // Only raises the event; subscribers such as the handbook reminder react to it.
            onMyButtonClickedHandler?.Invoke(this, System.EventArgs.Empty);
        }
        
    } //end of cs class
} //end of namespace
