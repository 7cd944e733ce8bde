/*
 * Marks a spot where an NPC animation can play and tracks whether the spot is taken. Setting
 * IsOccupied also hides or shows the linked marker object. isAlwaysAvailable makes the spot read
 * as free whatever flag is stored. The subscene id is looked up from MainManager on first read and
 * cached.
 */
using UnityEngine;

namespace DlgRelated
{
    public class NpcStaticAnimSpot : MonoBehaviour
    {
        [SerializeField] GameObject originMark; // should already turned off
        // marker
        [SerializeField] GameObject linkedNonOccupiedObj;
        [SerializeField] int animSortingOrder;

        // static/dynamic static spot is not occupied by default
        bool isOccupied = false;
        public int AnimSortingOrder { get { return animSortingOrder; } }

        private void Start()
        {
            originMark?.SetActive(false);
        }

        // under condition
        [Tooltip("will override is-occupied. Currently only used for spots during deco-mode")]
        [SerializeField] bool isAlwaysAvailable = false;
        /// <summary>
        /// The getter reports false when isAlwaysAvailable is set, but the setter still stores the
        /// value and toggles the marker. The marker is shown exactly while the stored flag is
        /// false.
        /// </summary>
        public bool IsOccupied
        {
            get
            {
                if (isAlwaysAvailable) { return false; }
                return isOccupied;
            }
            set
            {
                isOccupied = value;
                if (linkedNonOccupiedObj != null)
                {
                    if (isOccupied) { linkedNonOccupiedObj.SetActive(false); }
                    else { linkedNonOccupiedObj.SetActive(true);}
                }
            }
        }

        // GETTER
        public Vector3 GetMyStaticSpotPos()
        {
            return transform.position;
        }
        public int MyGlobalId { get; set; }

        int mySubsceneId = -1;
        public int MySubsceneId
        {
            get {
                // -1 means the id has not been looked up yet; if the lookup itself returns -1, it
                // is repeated on every read.
                if (mySubsceneId == -1)
                {
                    mySubsceneId = MainManager.Instance.FindSubsceneIdOfTheSpecifiedTrans(transform);
                }
                return mySubsceneId;
            }
        }
    }
}
