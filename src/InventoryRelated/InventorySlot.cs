/*
 * Shows one inventory item in a UI slot and turns touches on it into selection events, with a
 * different flow depending on whether MainUIManager reports deco mode. AddItemElem fills the slot
 * and ClearSlot empties it. Outside deco mode, a click raises
 * onSlotImageClickedHandler_NonDecoMode. In deco mode, a press-down starts the confirm animation
 * and records the touch position, and then each frame Update either cancels the press (the finger
 * moved too far or lifted early) or un-grays the item on lift. If the confirm animation finishes
 * while the press is still undecided, the image grays out and the background button is turned off.
 */
using CustomDecorationRelated;
using UnityEngine;
using UnityEngine.UI;

namespace InventoryRelated
{
	public class InventorySlot : MonoBehaviour
	{
		/// <summary>
		/// Null means the slot is empty; MyItem and PopupOrCloseDetailPanel dereference it without
		/// a check.
		/// </summary>
		private ItemElement itemElem;

		[SerializeField]
		private Image itemImage;

		[SerializeField]
		private GameObject itemCounter;

		[SerializeField]
		private Text itemCountTxt;

		[SerializeField]
		private Button myBtn;

		[SerializeField]
		private Animator myBtnAC;

		[SerializeField]
		private Color colorGrayOut = Color.gray;

		[SerializeField]
		private SlotDecoAnimCtrl mySlotDecoAnimCtrl;

		/// <summary>
		/// True from a deco-mode press-down until the confirm animation ends, the finger moves out
		/// of bounds, or the finger lifts; the other deco handlers act only while it is set.
		/// </summary>
		private bool isDeterminingDecoSelection;

		/// <summary>
		/// Half-width in pixels of the square around the first touch, per axis; moving from
		/// (100,200) to (107,200) gives an x offset of 7 &gt; 6, so it counts as a scroll.
		/// </summary>
		private float boundForDecoScrollInPiexel = 6f;

		public System.EventHandler onSlotImageClickedHandler_NonDecoMode;

		public System.EventHandler onItemGrayOutChangedHandler_DecoMode;

		private Vector2 firstClickedScrPos;

		public Item MyItem => itemElem.MyItem;

		public bool IsGrayedOut { get; private set; }

		/// <summary>
		/// Links the button's press-down event and the deco animator's confirm-done event to this
		/// slot's deco-mode handlers.
		/// </summary>
		private void Start()
		{
			myBtn.GetComponent<Listener_BtnOnPress>().OnBtnPressedHandler += OnItemImagePressed_DecoMode;
			mySlotDecoAnimCtrl.onConfirmAnimDoneHandler += OnItemConfirmAnimDone_DecoMode;
		}

		private void OnEnable()
		{
			// Snaps the animator back to idle after re-enabling, but only for a filled slot, since
			// ClearSlot makes the button non-interactable.
			if (myBtn.interactable && myBtnAC.gameObject.activeInHierarchy)
			{
				myBtnAC.SetTrigger("InstantIdle");
			}
		}

		private void Update()
		{
			ProcessTouchBehaviourDuringDecoMode();
		}

		/// <summary>
		/// Clears a pending "Disabled" trigger left by ClearSlot so it cannot fire after the slot
		/// is refilled. A count of 150 shows "99+", 5 shows "5", and 1 hides the counter; 0 or less
		/// only logs and leaves the counter as it was.
		/// </summary>
		public void AddItemElem(ItemElement item_elem)
		{
			itemElem = item_elem;
			itemImage.sprite = itemElem.MyItem.ItemSprite;
			itemImage.preserveAspect = true;
			itemImage.enabled = true;
			myBtn.interactable = true;
			if (myBtnAC.gameObject.activeInHierarchy)
			{
				myBtnAC.ResetTrigger("Disabled");
				myBtnAC.SetTrigger("InstantIdle");
			}
			if (itemElem.ItemCount > 1)
			{
				itemCounter.SetActive(true);
				int itemCount = itemElem.ItemCount;
				itemCountTxt.text = (itemCount > 99) ? "99+" : itemCount.ToString();
			}
			else if (itemElem.ItemCount == 1)
			{
				itemCounter.SetActive(false);
			}
			else
			{
				Debug.Log("item (" + itemElem.MyItem.ItemNameInGame + ") count is " + itemElem.ItemCount);
			}
		}

		public void ClearSlot()
		{
			itemElem = null;
			onSlotImageClickedHandler_NonDecoMode = null;
			// Handlers are dropped before SetGrayOutItemImage runs below, so clearing raises no
			// gray-out event to the old subscriber.
			onItemGrayOutChangedHandler_DecoMode = null;
			itemImage.sprite = null;
			itemImage.enabled = false;
			isDeterminingDecoSelection = false;
			SetGrayOutItemImage(tobe_grayed: false);
			itemCounter.SetActive(false);
			myBtn.interactable = false;
			if (myBtnAC.gameObject.activeInHierarchy)
			{
				myBtnAC.SetTrigger("Disabled");
			}
		}

		public void DeselectThisSlot()
		{
			if (myBtnAC.gameObject.activeInHierarchy)
			{
				// Resetting the opposite trigger keeps a quick select/deselect pair from queuing
				// both transitions.
				myBtnAC.ResetTrigger("SelectFadingIn");
				myBtnAC.SetTrigger("DeselectFadingOut");
			}
		}

		public void SelectThisSlot()
		{
			if (myBtnAC.gameObject.activeInHierarchy)
			{
				myBtnAC.ResetTrigger("DeselectFadingOut");
				myBtnAC.SetTrigger("SelectFadingIn");
			}
		}

		public void OnItemImageClicked()
		{
			if (itemElem != null && !UIRelated.MainUIManager.Instance.IsDecoModeOn)
			{
				onSlotImageClickedHandler_NonDecoMode?.Invoke(this, System.EventArgs.Empty);
			}
		}

		private void OnItemImagePressed_DecoMode(object sender, System.EventArgs e)
		{
			// The press counts only with exactly one touch and while neither move manager is
			// holding an object above the panel.
			if (itemElem != null && UIRelated.MainUIManager.Instance.IsDecoModeOn && Input.touchCount == 1 && !ObjectMoveManager.Instance.IsHoldingObjAbovePanel && !ObjSurfMoveManager.Instance.IsHoldingObjAbovePanel)
			{
				Debug.Log("slot with item (" + itemElem.MyItem.name + ") press-down detected.");
				mySlotDecoAnimCtrl.StartConfirmingAnim();
				isDeterminingDecoSelection = true;
				firstClickedScrPos = Input.GetTouch(0).position;
			}
		}

		private void DetermineSelectionOrScroll_DecoMode()
		{
			// A finger that drifts past the bound is treated as scrolling the panel, so the
			// pending confirmation is cancelled.
			if (isDeterminingDecoSelection && CheckIfOutOfBound())
			{
				mySlotDecoAnimCtrl.StartCancelConfirmingAnim();
				isDeterminingDecoSelection = false;
			}
		}

		private void OnItemConfirmAnimDone_DecoMode(object sender, System.EventArgs e)
		{
			// If the press was already cancelled, the flag is false and a late animation end
			// changes nothing.
			if (isDeterminingDecoSelection)
			{
				isDeterminingDecoSelection = false;
				SetGrayOutItemImage(tobe_grayed: true);
				UIRelated.MainUIManager.Instance.SetActiveBackgroundBtn(tobe_active: false);
			}
		}

		private bool CheckIfOutOfBound()
		{
			Touch touch = Input.GetTouch(0);
			Vector2 offset = touch.position - firstClickedScrPos;
			// Each axis is checked on its own, so a diagonal move of (5,5) stays inside the bound.
			if (offset.x > boundForDecoScrollInPiexel || offset.x < -boundForDecoScrollInPiexel)
			{
				return true;
			}
			if (offset.y > boundForDecoScrollInPiexel || offset.y < -boundForDecoScrollInPiexel)
			{
				return true;
			}
			return false;
		}

		private void DetermineIfFingerLeftScreenOnInventoryPanel_DecoMode()
		{
			// Lifting before confirmation cancels it; lifting after confirmation restores the
			// image and turns the background button back on.
			if (Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				if (!IsGrayedOut)
				{
					if (isDeterminingDecoSelection)
					{
						Debug.Log("finger left on inventory-img in deco mode: not confirmed yet (not grayed-out)");
						isDeterminingDecoSelection = false;
						mySlotDecoAnimCtrl.StartCancelConfirmingAnim();
						SetGrayOutItemImage(tobe_grayed: false);
					}
				}
				else
				{
					Debug.Log("finger left on inventory-img in deco mode (already grayed-out)");
					SetGrayOutItemImage(tobe_grayed: false);
					UIRelated.MainUIManager.Instance.SetActiveBackgroundBtn(tobe_active: true);
				}
			}
		}

		private void ProcessTouchBehaviourDuringDecoMode()
		{
			if (UIRelated.MainUIManager.Instance.IsDecoModeOn && Input.touchCount != 0)
			{
				// The lift check runs first; on the frame the finger lifts it clears the flag, so
				// the scroll check that follows does nothing.
				DetermineIfFingerLeftScreenOnInventoryPanel_DecoMode();
				DetermineSelectionOrScroll_DecoMode();
			}
		}

		private void SetGrayOutItemImage(bool tobe_grayed)
		{
			IsGrayedOut = tobe_grayed;
			itemImage.color = (tobe_grayed ? colorGrayOut : Color.white);
			// Raised on every call, even when the gray state does not change.
			onItemGrayOutChangedHandler_DecoMode?.Invoke(this, System.EventArgs.Empty);
		}

		public void PopupOrCloseDetailPanel()
		{
			UIRelated.MainUIManager.Instance.myItemDetailPanel.SmartlySwitchOnOrOffItemDetailPanel(itemElem.MyItem, true);
		}
	}
}
