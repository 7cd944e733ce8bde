/*
 * Shows an item's picture, name, description and price in a fading panel, in two modes: a toggle
 * that hides the buy button, and a buy view that shows the button with a message chosen from the
 * price and the player's coins. Opening activates the GameObject before the fade-in starts.
 * Closing only starts the fade-out; the anim controller's hidden callback later deactivates the
 * object and resets the shown item ID. A buy click is let through once per buy display and
 * reported through onBuyButtonClickedHandler.
 */
using UnityEngine;
using UnityEngine.UI;

using SoundRelated;
using UIRelated;

namespace InventoryRelated
{
    public class PanelCtrl_ItemDetails : MonoBehaviour
    {
        [SerializeField]
        private Image itemImage;

        [SerializeField]
        private Text itemName;

        [SerializeField]
        private Text itemDescription;

        [SerializeField]
        private Text priceTxt;

        [SerializeField]
        private Button buyButton;

        [SerializeField]
        private Text buyBtnText;

        [SerializeField]
        private string[] strCanBuyMsgs;

        //if buy-price is 0
        [SerializeField]
        private string strForFreeMsg;

        [SerializeField]
        private string[] strCanNotBuyMsgs;

        [SerializeField]
        private MainPanelAnimCtrl myAnimCtrl;

        //for table that needs refresh layout-group
        [SerializeField]
        private RectTransform rectTransToRefresh;

        private bool canHitButton;

        /// <summary>
        /// -1 means no item is shown; this is compared with item IDs to decide whether a second
        /// click on the same item closes the panel.
        /// </summary>
        private int itemID = -1;
        public Item itemInDisplay {get; private set;}
        public bool IsPanelOn {get; private set;}

        public System.EventHandler onBuyButtonClickedHandler;
        public System.EventHandler onItemBuyDetailShownHandler;

        private void Start()
        {
            if (myAnimCtrl != null) myAnimCtrl.onHiddenAnimDoneHandler += OnHiddenAnimDone;

            itemImage.preserveAspect = true;
        }

        private void OnDestroy()
        {
            if (myAnimCtrl != null) myAnimCtrl.onHiddenAnimDoneHandler -= OnHiddenAnimDone;
        }

        /// <summary>
        /// Toggles on item identity: if the same item ID is already shown, the panel closes; any
        /// other item refills the fields and opens the panel, or keeps it open, without the buy
        /// button.
        /// </summary>
        public void SmartlySwitchOnOrOffItemDetailPanel(Item item, bool use_sound_efx = true)
        {
            if (itemID == item.ItemID) {
                SetEnableMyself(false);
                if (use_sound_efx) SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.CloseSecondaryWindow);
            }
            else {
                itemID = item.ItemID;
                itemImage.sprite = item.ItemSprite;
                itemName.text = item.ItemNameInGame;
                itemDescription.text = item.ItemDescriptionInGame;
                priceTxt.text = item.BuyPrice.ToString();
                itemInDisplay = item;

                buyButton.gameObject.SetActive(false);

                SetEnableMyself(true);

                if (use_sound_efx) SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.OpenSecondaryWindow);
            }
        }

        public void TurnOnItemDetailPanelWithBuyButton(Item item)
        {
            Debug.Log("turning on detail panel with buy button");
            
            itemID = item.ItemID;
            itemImage.sprite = item.ItemSprite;
            itemName.text = item.ItemNameInGame;
            itemDescription.text = item.ItemDescriptionInGame;
            priceTxt.text = item.BuyPrice.ToString();
            itemInDisplay = item;

            buyButton.gameObject.SetActive(true);

            // Re-armed on every buy display so that one buy click per display reaches
            // OnBuyButtonClicked.
            canHitButton = true;
            int buy_price = item.BuyPrice;
            int cur_money = PlayerDataManager.Instance.playerCoin;
            string str_for_btn = PrepareBuyBtnStr(item, cur_money);

            // Example: a price of 30 with 20 coins leaves the button non-interactable and shows a
            // can't-buy message, while a price of 0 shows the free message.
            buyButton.interactable = cur_money >= buy_price;
            buyBtnText.text = str_for_btn;

            SetEnableMyself(true);

            onItemBuyDetailShownHandler?.Invoke(this, System.EventArgs.Empty);
        }

        private string PrepareBuyBtnStr(Item item, int cur_money)
        {
            int buy_price = item.BuyPrice;
            if (buy_price == 0) return strForFreeMsg;

            if (cur_money >= buy_price) {
                // Unity's integer Random.Range excludes the upper bound, so this picks an index
                // from 0 to Length-1.
                int rand_msg_id = Random.Range(0, strCanBuyMsgs.Length);
                return strCanBuyMsgs[rand_msg_id];
            }
            else {
                int rand_msg_id = Random.Range(0, strCanNotBuyMsgs.Length);
                return strCanNotBuyMsgs[rand_msg_id];
            }

        }


        public void SetEnableMyself(bool tobe_enable)
        {
            // Only a real state change starts the fade, so repeated calls with the same value
            // don't restart the animation.
            if (IsPanelOn != tobe_enable) {
                IsPanelOn = tobe_enable;
                if (IsPanelOn) {
                    // Activation happens here, before the fade-in, while deactivation is left to
                    // OnHiddenAnimDone after the fade-out ends.
                    gameObject.SetActive(true);
                    itemImage.enabled = true;
                }

                myAnimCtrl.StartFadeInOutAnim(IsPanelOn);
            }

            //refresh for table-like layout; do not condition with panel-on
              if (tobe_enable) LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransToRefresh);
        }


        private void OnHiddenAnimDone(System.Object sender, System.EventArgs e)
        {
            itemID = -1; //to make sure the btn-sound-efx is played even when item-id is the same; make it off BEFORE panel-ctrl has change anim state;
            gameObject.SetActive(false);

            buyButton.gameObject.SetActive(false);
            // Disabled while hidden and re-enabled in SetEnableMyself(true), so the image shows
            // only together with the panel.
            itemImage.enabled = false;
        }


        public void OnBuyButtonClicked()
        {
            // Drops repeat clicks until TurnOnItemDetailPanelWithBuyButton re-arms the flag.
            if (!canHitButton) return;
            canHitButton = false;

            MainUIManager.Instance.OnPanelSurroundingClicked(false);

            onBuyButtonClickedHandler?.Invoke(this, System.EventArgs.Empty);
        }



    } //end of cs class
} //end of namespace
