/*
 * Furniture object whose visibility follows an on/off state and that coordinates an unpack
 * animation. A piece that is off deactivates its whole GameObject. When it is turned on with a
 * stored unpack state of 0, the object is active but its sprite child stays hidden until
 * OnUnpackAnimDone shows it. Any nonzero state shows the sprite at once.
 */
using SoundRelated;
using TouchRelated;
using UnityEngine;

namespace InventoryRelated
{
    public class FurnitureAsSwitch : MonoBehaviour
    {

        public Item myAssociatedItem;
        private Transform transMySprite;

        public enum FurnitureLocation
        {
            Default,
            FirstFloor,
        }

        public FurnitureLocation myLocation = FurnitureLocation.Default;

        public int IndexInList { get; set; }
        public System.EventHandler onUnpackAnimStartHandler;
        public System.EventHandler onUnpackAnimDoneHandler;

        public bool IsTurnedOn { get; private set; } = false;
        private bool isInitialized = false;
        private Animator myDuangAC;

        private void Awake()
        {
            Init();
        }

        private void Init()
        {
            if(isInitialized == true) { return; }

            // The sprite is taken to be the first child, and GetChild(0) throws if there are no
            // children.
            transMySprite = transform.GetChild(0);
            myDuangAC = GetComponent<Animator>();
        }

        /// <summary>
        /// Init runs here so the sprite and animator references are set even if Awake has not run
        /// yet.
        /// </summary>
        public void SetTurnOnState(bool is_turn_on, byte stored_unpack_state = 0)
        {
            Init();

            IsTurnedOn = is_turn_on;
            if (!IsTurnedOn)
            {
                gameObject.SetActive(false);
                return; 
            }

            if(stored_unpack_state == 0)
            {
                PrepareUnpackAnim();
            }
            else
            {
                gameObject.SetActive(true);
                transMySprite.gameObject.SetActive(true);
            }
        }

        private void PrepareUnpackAnim()
        {
            gameObject.SetActive(true);
            transMySprite.gameObject.SetActive(false);
        }


        /// <summary>
        /// First-floor pieces sort at 100 and all others at 115. The unpack animation copies this
        /// into its renderer.
        /// </summary>
        public int SortingGroupOrder
        {
            get
            {
                if(myLocation == FurnitureLocation.FirstFloor)
                {
                    return 100;
                }

                return 115;
            }
        }

        public void OnUnpackAnimStart()
        {
            onUnpackAnimStartHandler?.Invoke(this, System.EventArgs.Empty);
        }
        public void OnUnpackAnimDone()
        {
            transMySprite.gameObject.SetActive(true);
            onUnpackAnimDoneHandler?.Invoke(this, System.EventArgs.Empty);
        }



    }
}
