using System.Collections.Generic;
using UnityEngine;

using NPCScheduleRelated;

namespace DlgRelated_ElderVersion
{
    /// <summary>
    /// Holds the NPC spots of one subscene. The subscene id is resolved on first read of
    /// MySubsceneId, not in Awake.
    /// </summary>
    public class NpcSpotManager : MonoBehaviour
    {
        // @stores: the transform of each npc spot (a collection)
        // @who: several instances at different map scene (start from level-1)



        // == member data ==
        [SerializeField] private SpotInScene[] mySpots;

        [SerializeField] private NpcSpotAnimTable[] myNpcSpotTables;



        // == data-structure: npc-id + spot-transform ==
        [System.Serializable]
        public class SpotInScene
        {
            public int spotId;
            public Transform transSpotPos;     // for calculation, always actived

            public GameObject linkedNonOccupiedObj;    // origin mark, if any
            bool isOccupied;

            /// <summary>
            /// Setting this also sets the linked origin mark to the opposite state: shown while
            /// free, hidden while occupied. It is skipped when no mark is linked.
            /// </summary>
            public bool IsOccupied
            {
                get
                {
                    return isOccupied;
                }
                set
                {
                    isOccupied = value;
                    linkedNonOccupiedObj?.SetActive(!isOccupied);  // if this linked obj exists (NOT null)
                }
            }
        }



        // == member data ==
        int mySubsceneId;

        /// <summary>
        /// The first read runs Init, so MainManager.Instance must already exist when anything first
        /// asks for the id.
        /// </summary>
        public int MySubsceneId
        {
            get
            {
                if (!isStarted)
                {
                    Init();
                }
                return mySubsceneId;
            }
        }

        bool isStarted;





        #region -- met in MonoBehavior --

        void Awake()
        {
            // disable all SPOT-ORIGIN-MARK at runtime (usually in the level editor scene)
            HideSpotOriginMark();
        }

        void Init()
        {
            // my subscene's id is used by it's manager to either find me, or skip me while operating other spots
            mySubsceneId = MainManager.Instance.FindSubsceneIdOfTheSpecifiedTrans(transform);

            // set up a flag
            isStarted = true;

        }

        #endregion




        #region -- orign-mark related  --

        /// <summary>
        /// Each spot transform must have at least one child. Its first child is taken as the origin
        /// mark, and GetChild(0) throws when there is none.
        /// </summary>
        private void HideSpotOriginMark()
        {
            foreach (var each_spot in mySpots)
            {
                each_spot.transSpotPos.GetChild(0).gameObject.SetActive(false);
            }

        }

        #endregion











        public void AssignNpcToSpots()      // called by "global-anim-ctrl-manager", while game starts or time-passes.
        {
        }







        private void PrintIntListContent(List<int> print_list)
        {
            string print_out = "list count: " + print_list.Count + ". ";
            foreach (var each_int in print_list)
            {
                print_out += "(" + each_int + "), ";
            }
            Debug.Log(print_out);
        }









        /// <summary>
        /// The spot id must exist in mySpots. Otherwise FindOneSpot returns null and there is no
        /// position to read.
        /// </summary>
        public Vector3 GetSpotPos(int spot_id)
        {
            return FindOneSpot(spot_id).transSpotPos.position;
        }



        /// <summary>
        /// Returns the first spot with this id, so any later duplicate is never reached. A missing
        /// id logs an error and returns null.
        /// </summary>
        private SpotInScene FindOneSpot(int spot_id)
        {
            foreach (var each_spot in mySpots)
            {
                if (each_spot.spotId == spot_id)
                {
                    return each_spot;
                }
            }


            // (Id-0 must exist, random spot can use this)
            Debug.LogError("spot id (" + spot_id + ") does not exist in " + this.name);

            return null;
        }



        /// <summary>
        /// Null is an expected result here and logs nothing. Callers must handle it themselves.
        /// </summary>
        private NpcSpotAnimTable FindNpcSpotTable(int npc_id)
        {
            foreach (var each_table in myNpcSpotTables)
            {
                if (each_table.NpcId == npc_id)
                {
                    return each_table;
                }
            }


            // @note: does allow for some npc without any assetSpotTable (only anim, no logic behavior)

            return null;    // npc does not requires any spot (pick a random place)  or "origin-scene no-tuanzi set up"
        }




    } // end of class


} // end of namespace
