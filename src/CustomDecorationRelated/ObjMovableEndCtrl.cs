/*
 * Controls one end piece of a movable object. It turns a touch following Click into a click or
 * hold event, shows or hides optional upper-part objects depending on decoration mode, and
 * forwards sorting, height and Duang animation requests to them. Click marks the piece as just
 * clicked; Update then watches the first touch until it ends, a new touch begins, or it has stayed
 * still long enough to count as a hold. Init runs once and subscribes to the UI manager's
 * decoration-mode event when an outer upper part exists, and OnDestroy removes that subscription.
 */
using TouchRelated;
using UnityEngine;
using UnityEngine.Rendering;

namespace CustomDecorationRelated
{
    public class ObjMovableEndCtrl : MonoBehaviour, MovableObjInterface , InteractableObjBase
    {
        [SerializeField]
        private GameObject myUpperPartOutterCtrl;
        private SortingGroup myOutterSortingGroup;

        public bool HasUpperPart
        {
            get
            {
                return myUpperPartOutterCtrl != null;
            }
        }


        [SerializeField]
        private GameObject myUpperPartInnerCtrl;

        //true if has outter upper part, and want to enable it no matter what
        [SerializeField] [Tooltip("used for case like flower-shelf with upper parts always on top of child objs.")]
        private bool isOutterCtrlAlwaysActive;

        /// <summary>
        /// Click (0.3s) and hold (0.5s) thresholds are measured only against time the first touch
        /// spends stationary; frames where the touch moves add nothing.
        /// </summary>
        private float timeThresholdForClick = 0.3f, timeThresholdForHold = 0.5f;
        private float timeAccWhileStationary;

        private WorkPhase myWorkPhase;

        private enum WorkPhase { Inactive, JustClicked };

        private Animator myAnimCtrl, myOutterAnimCtrl;

        #region Initialization

        private void Awake()
        {
            myAnimCtrl = GetComponent<Animator>();

            if(myAnimCtrl == null)
            {
                Debug.LogError("cannot find animator in " + this.name);
            }

            // The outer animator is fetched only when the outer part is kept always active, so
            // PlayDuangOnce animates the outer part only in that case.
            if(HasUpperPart && isOutterCtrlAlwaysActive)
            {
                myOutterAnimCtrl = myUpperPartOutterCtrl.GetComponent<Animator>();
            }
        }
        private void Start()
        {
            Init();
        }

        public void Init()
        {
            // isStarted makes Init run once, so it can be called before Start and Start's later
            // call does nothing. OnDestroy also reads it to know whether the subscription was
            // made.
            if (isStarted)
            {
                return;
            }

            isStarted = true;

            CheckAndUpdateOutterCtrl();

            if(HasUpperPart)
            {
                // add the event in awak/start/init, OnEnable will be triggered before awake, and will make onDecoModeChangedHandler to be invoked before this obj awake, leading to NullPointerException.
                UIRelated.MainUIManager.Instance.onDecoModeChangedHandler += OnDecoModeChanged;
            }


            // The first child is activated if it was inactive, so an end saved with that child
            // hidden becomes visible once initialized; at least one child must exist.
            var myPureObj = transform.GetChild(0);
            if(!myPureObj.gameObject.activeSelf)
            {
                myPureObj.gameObject.SetActive(true);
            }

        }


        public System.EventHandler onValidClickHandler;

        public System.EventHandler onValidHoldHandler;


        private bool isStarted;

        private void OnDestroy()
        {
            onValidHoldHandler = null;
            onValidClickHandler = null;

            if (isStarted && HasUpperPart && UIRelated.MainUIManager.Instance != null)
            {
                UIRelated.MainUIManager.Instance.onDecoModeChangedHandler -= OnDecoModeChanged;
            }
        }

        #endregion



        private void Update()
        {
            //only do work when I am just-clicked 
            if(myWorkPhase != WorkPhase.Inactive)
            {
                // Only the first touch is read. After Click, 0.2s stationary then release fires a
                // click, and 0.4s then release fires nothing. Reaching 0.5s stationary fires a
                // hold at once and stops tracking, so the later release is ignored. A new touch
                // beginning ends tracking without any event.
                if(Input.touchCount>0)
                {
                    if(Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        this.myWorkPhase = WorkPhase.Inactive;
                    }
                    else if(Input.GetTouch(0).phase== TouchPhase.Stationary)
                    {
                        timeAccWhileStationary += Time.deltaTime;
                        if(timeAccWhileStationary >=timeThresholdForHold )
                        {
                            myWorkPhase = WorkPhase.Inactive;
                            onValidHoldHandler?.Invoke(this, System.EventArgs.Empty);
                            return;
                        }
                    }
                    else if(Input.GetTouch(0).phase== TouchPhase.Ended )
                    {
                        if(timeAccWhileStationary <= timeThresholdForClick)
                        {
                            //click success
                            onValidClickHandler?.Invoke(this, System.EventArgs.Empty);
                        }

                        myWorkPhase = WorkPhase.Inactive;
                    }
                }
            }

        }

        /// <summary>
        /// The outer part's visibility depends on this object's activeSelf, so it is recomputed
        /// right after the toggle; unless the outer part is always active, disabling the end hides
        /// it too.
        /// </summary>
        public void SetEnable(bool tobe_enable)
        {
            this.gameObject.SetActive(tobe_enable);
            CheckAndUpdateOutterCtrl();
        }

        public bool IsMyselfActive
        {
            get
            {
                return this.gameObject.activeSelf;
            }
        }





        private void OnDecoModeChanged(object sender, System.EventArgs e)
        {
            CheckAndUpdateOutterCtrl();
        }


        /// <summary>
        /// The outer part is shown when always-active, otherwise only while this end is active and
        /// decoration mode is off. The inner part is shown exactly while decoration mode is on,
        /// whatever this end's own state.
        /// </summary>
        private void CheckAndUpdateOutterCtrl()
        {
            if (!this.HasUpperPart)
            {
                return;
            }

            bool isInDecoMode = UIRelated.MainUIManager.Instance.IsDecoModeOn;
            bool isMyselfActive = this.gameObject.activeSelf;

            if (isOutterCtrlAlwaysActive)
            {
                myUpperPartOutterCtrl.SetActive(true);
            }
            else
            {
                myUpperPartOutterCtrl.SetActive(isMyselfActive && !isInDecoMode);
            }

            if (myUpperPartInnerCtrl != null)
            {
                myUpperPartInnerCtrl.SetActive(isInDecoMode);
            }

        }

        /// <summary>
        /// The SortingGroup is looked up on first use and cached. The layer name changes only when
        /// skip_layer_name is false, so by default only the order changes.
        /// </summary>
        public void UpdateSortingPropertiesOfOutterCtrl(int sorting_order, string sorting_layer_name, bool skip_layer_name = true)
        {
            if (!HasUpperPart)
            {
                return;
            }

            
            if(myOutterSortingGroup == null)
            {
                myOutterSortingGroup = myUpperPartOutterCtrl.GetComponent<SortingGroup>();
            }

            this.myOutterSortingGroup.sortingOrder = sorting_order;

            if (!skip_layer_name)
            {
                myOutterSortingGroup.sortingLayerName = sorting_layer_name;
            }

        }

        /// <summary>
        /// Replaces only the local z of the outer upper part, keeping its x and y.
        /// </summary>
        public void UpdateUpperPartOutterCtrlHeight(float z_bias)
        {
            Vector3 tmpTransPos = myUpperPartOutterCtrl.transform.localPosition;
            tmpTransPos.z = z_bias;
            myUpperPartOutterCtrl.transform.localPosition = tmpTransPos;
        }

        public void PlayDuangOnce()
        {
            myAnimCtrl.SetTrigger("Duang");

            if(myOutterAnimCtrl!=null)
            {
                myOutterAnimCtrl.SetTrigger("Duang");
            }
        }

        #region ClickableInterface

        /// <summary>
        /// Starts a fresh press: the stationary timer is reset so time from an earlier press cannot
        /// carry into the click or hold decision.
        /// </summary>
        public void Click()
        {
            this.myWorkPhase = WorkPhase.JustClicked;
            timeAccWhileStationary = 0;
        }

        /// <summary>
        /// ObjMovInteract_Base.UpdateCollider copies these points into its own trigger collider.
        /// </summary>
        public Vector2[] GetMyColliderPoints()
        {
            return GetComponent<PolygonCollider2D>().points;
        }

        #endregion


    }
}
