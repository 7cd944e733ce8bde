/*
 * Base behaviour for the interactive parts of a movable object. It holds an int state array used
 * for saving and loading, a link to the owning ObjectMovable, an NPC-occupied flag, and a trigger
 * collider copied from an end control. The state array is created once by InitMyStates, which both
 * Start (through RecoveryAtStart) and LoadMyStatesAs call, so loading can happen before or after
 * Start without the loaded values being overwritten. Subclasses override the virtual hooks to
 * react to clicks and sorting changes.
 */
using TouchRelated;

using UnityEngine;

namespace CustomDecorationRelated
{
    public class ObjMovInteract_Base : MonoBehaviour, ClickableInterface,  InteractableObjBase
    {
        protected  PolygonCollider2D myCollider;


        public int[] MyStates { get; protected set; }

        //takes myStates[0]
        public int MyState { get { return MyStates[0]; } protected set { MyStates[0] = value; } }


        public ObjectMovable MyMovObj { get; protected set; }


        protected bool hasInitialized;

        #region Initialization

        protected virtual void Awake()
        {

        }

        protected virtual void Start()
        {
            RecoveryAtStart();
        }

        protected virtual void Update()
        {

        }

        #endregion



        //Updates its collider with the collider of the given end ctrl
        public void UpdateCollider(ObjMovableEndCtrl end_ctrl)
        {
            PolygonCollider2D endCtrlCol = end_ctrl.GetComponent<PolygonCollider2D>();

            // The collider is added on first use and reused afterwards, so repeated calls replace
            // its points instead of stacking colliders. It is set as a trigger so it reports
            // overlaps without physical response.
            if (myCollider == null)
            {
                myCollider = this.gameObject.AddComponent<PolygonCollider2D>();
            }

            myCollider.points = endCtrlCol.points;
            myCollider.isTrigger = true;


        }

        /// <summary>
        /// Indexes at or past the array length are ignored; idx 1 on the base one-element array
        /// does nothing.
        /// </summary>
        public virtual void SetMyStatesValue(int value, int idx)
        {
            if (idx >= MyStates.Length)
            {
                return;
            }

            this.MyStates[idx] = value;

        }

        protected virtual void RecoveryAtStart()
        {
            if (!hasInitialized)
            {
                InitMyStates();
            }
        }



        public bool IsOccupiedByNpcAnim { get; protected set; }

        public virtual void SetOccupiedByNpcAnim(bool is_occupied)
        {
            this.IsOccupiedByNpcAnim = is_occupied;
        }

        #region Save-Load related

        /// <summary>
        /// The guard turns repeat calls into no-ops, so a loaded array is never replaced by the
        /// base one-element array holding -1.
        /// </summary>
        protected virtual void InitMyStates()
        {
            if (hasInitialized)
            {
                return;
            }

            hasInitialized = true;

            MyStates = new int[1];
            MyState = -1;
        }

        /// <summary>
        /// Copies only the overlapping part. A saved array of 3 into a current array of 1 keeps
        /// just element 0, while a shorter saved array leaves the remaining states at their initial
        /// values. A null save keeps the initial values.
        /// </summary>
        public void LoadMyStatesAs(int[] saved_states)
        {
            //make sure have inited my states
            InitMyStates();


            if (saved_states == null)
            {
                return;
            }



            int arrLenInSaveFile = saved_states.Length;


            for (int i = 0; i < MyStates.Length; i++)
            {
                if (i < arrLenInSaveFile)
                {
                    this.MyStates[i] = saved_states[i];
                }
            }
        }

        #endregion

        public void SetMyMovObj(ObjectMovable mov_obj)
        {
            this.MyMovObj = mov_obj;
        }



        public virtual void UpdateSortingOrder(int sorting_order, string sorting_layer_name, bool skip_layer_name = true)
        {

        }

        public virtual void OnClick()
        {

        }

      
    }


}
