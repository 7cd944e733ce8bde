/*
 * Shows and hides an at-scene button group for a movable object tapped outside decoration mode.
 * FadeInButton either places the group at the object's UI anchor, picks which buttons are visible
 * from the linked item, and fades it in, or fades it out if it is already shown. Update then
 * watches single-touch input so that the next complete tap fades the group out and returns to
 * Inactive.
 */
using UIRelated;
using UnityEngine;


namespace CustomDecorationRelated
{
    public class MovObjBtnInNonDecoManager: MonoBehaviour
    {
        [SerializeField] private GameObject btnParent;
        [SerializeField] private GameObject btnBedSetup;
        [SerializeField] private GameObject btnMusicIns;
        [SerializeField] private BtnAtSceneAnimCtrl myBtnAnimCtrl;

        [SerializeField] private MainPanelCtrlBase panelBedSetup;

        private WorkPhase myWorkPhase;

        /// <summary>
        /// Single instance set in Awake; any later copy destroys its whole GameObject.
        /// </summary>
        public static MovObjBtnInNonDecoManager Instance { get; private set; }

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
        }


        /// <summary>
        /// True only in BtnShown; once a new touch has begun it reads false even though the buttons
        /// are still visible.
        /// </summary>
        public bool IsBtnShown { get { return myWorkPhase == WorkPhase.BtnShown; } }
        
        private enum WorkPhase
        {
            Inactive = 0,
            BtnShown = 1,
            AnotherTouchBeganAfterBtnShown = 2,
        }

        
        void Update()
        {
            if (myWorkPhase == WorkPhase.Inactive)
            {
                return;
            }

            // Frames with zero or several touches are ignored, so a pinch never advances or closes
            // the state.
            if (Input.touchCount != 1)
            {
                return;
            }

            Touch first_touch = Input.GetTouch(0);
            // The tap that opened the buttons began while the phase was still Inactive, so only a
            // later touch reaches this branch; its own Ended therefore does not close the buttons.
            if (first_touch.phase == TouchPhase.Began)
            {
                if (myWorkPhase == WorkPhase.BtnShown)
                {
                    myWorkPhase = WorkPhase.AnotherTouchBeganAfterBtnShown;
                }
            }
            else if (first_touch.phase == TouchPhase.Ended)
            {
                if (myWorkPhase == WorkPhase.AnotherTouchBeganAfterBtnShown)
                {
                    Debug.Log("non-deco mode btn: finger left.");
                    // Fades out on the end of any later single tap, wherever it lands.
                    myBtnAnimCtrl.StartFadeOutAnim();
                    myWorkPhase = WorkPhase.Inactive;
                }
            }
        }
        
        public ObjectMovable CurSelectedMovObj {get; private set; }

        public void FadeInButton(ObjectMovable selected_obj)
        {
            if (IsBtnShown)
            {
                myBtnAnimCtrl.StartFadeOutAnim();
                CurSelectedMovObj = null;
                return;
            }

            // The button group follows the object's UI reference transform, not its pivot.
            btnParent.transform.position = selected_obj.GetPosForAtSceneUIButton();
            ChangeDisplayMode(selected_obj.LinkedItem);
            myBtnAnimCtrl.StartFadeInAnim();
            myWorkPhase = WorkPhase.BtnShown;
            CurSelectedMovObj = selected_obj;
        }

        private void ChangeDisplayMode(InventoryRelated.Item linked_item)
        {
            // Bed and music buttons are toggled independently; an item with both flags shows both.
            btnBedSetup.SetActive(linked_item.IsBed);
            btnMusicIns.SetActive(linked_item.IsMusicInstrument);
        }



    }
}
