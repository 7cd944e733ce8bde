/*
 * Defines the serializable parts a blog condition is built from: a required inventory item, a
 * festival flag with its activation date, an event trigger with an optional waited-day rule, and
 * an NPC's subscene and animation requirements. Each check reads live state from the game's
 * singletons (GameTimer, GameManagerBtwScenes, MainManager and the NPC global manager) at the
 * moment it is called. Nothing is cached, so results change as game days, subscenes and NPC
 * animations change.
 */
using UnityEngine;

namespace BlogRelated
{
    [System.Serializable]
    public class BlogItemRelatedCondition
    {
        [SerializeField]
        private InventoryRelated.Item requiredItem;

        /// <summary>
        /// Returns -1 when no item is assigned in the inspector.
        /// </summary>
        public int RequiredItemID
        { 
            get
            {
                if (requiredItem != null)
                {
                    return (requiredItem.ItemID);
                }
                else
                {
                    return (-1);
                }
            }
        }


    }


    [System.Serializable]
    public class BlogFestivalTimeCondition
    {
        [SerializeField]
        private Vector3 activateDate;

        [SerializeField]
        private bool isFestivalBlog;

        public Vector3 ActivateDate
        {
            get { return activateDate; }
        }

        public bool IsFestivalBlog
        {
            get { return isFestivalBlog; }
        }

        /// <summary>
        /// Met only for a blog flagged as festival whose activation date equals the game's current
        /// date, compared as Vector3 values; non-festival blogs fail here.
        /// </summary>
        public bool CheckIfConditionIsMet()
        {
            if (IsFestivalBlog == false)
            {
                return (false);
            }

            return (ActivateDate == GameTimer.Instance.CurrentDate);
        }

    }





    [System.Serializable]
    public class BlogEventRelatedCondition
    {
        /// <summary>
        /// Its match decides both check modes below.
        /// </summary>
        public GameEventRelated.EventCondition triggerEventCondition;

        //--below are event-related-condition-------
        //--is event-related-time condition  --(this is only for "pure-time-event-related-condition" and for "event related" usually event-id<0 )
        // 0 default: this cond is not "pure time condition"
        // >0 this is pure-time-cond
        public int xdayEventID;

        //only valid when eventRelatedTimeID>0
        public int numOfWaitDays;




        /// <summary>
        /// This is for ORDINARY EVENT 2023.xx.xx
        /// </summary>
        /// <returns></returns>
        public bool CheckIfTriggerEventConditionIsMet()
        {
            return (triggerEventCondition.CheckIfConditionIsMatched());
        }

        /// <summary>
        /// xdayEventID selects the mode. With 0, only the trigger event must match. With a positive
        /// ID, numOfWaitDays game days must also have passed since the day recorded for that ID. A
        /// negative ID logs an error and fails.
        /// </summary>
        public bool CheckIfEventRelatedTimeConditionIsMet()
        {
            //==this is for xday-event mode=====
            if (xdayEventID == 0)
            {
                return (CheckIfTriggerEventConditionIsMet());
            }
            else if (xdayEventID > 0)
            {
                //1. first check if this trigger event is met
                if (CheckIfTriggerEventConditionIsMet() == false)
                {
                    return (false);
                }

                //2. then check if the days has reached
                var last_event_date = GameManagerBtwScenes.Instance.InquireEventStatus(xdayEventID);

                int temp_game_days = GameTimer.Instance.XdayInGame;

                // Example: if the inquiry returns 10 and numOfWaitDays is 3, the check fails on
                // game day 12 and is met from day 13 onward.
                if (temp_game_days >= (last_event_date + numOfWaitDays))
                { 
                    return (true); 
                }
                else
                { 
                    return (false); 
                }
            }
            else
            {
                // The log shows the trigger event's ID, which identifies the faulty entry.
                Debug.LogError("time event ID<0 for blog-event-cond id(" + triggerEventCondition.EventID.ToString() + ").");
                return (false);
            }
        }


    }

    [System.Serializable]
    public class BlogNpcRelatedCondition
    {
        /// <summary>
        /// The NPC whose current animation the animation check looks up.
        /// </summary>
        public int NpcId;

        #region [condition-related-to-a-certain-npc in current-subscene]

        /// <summary>
        /// A single match is enough; null or empty means there is no subscene requirement.
        /// </summary>
        public int[] RequiredSubsceneIds;

        /// <summary>
        /// A single match with the NPC's current animation is enough; null or empty means no
        /// animation requirement.
        /// </summary>
        public int[] RequiredGlobalAnimIds;
        #endregion


        /// <summary>
        /// Both parts must pass. The subscene test runs first, so the NPC animation is not queried
        /// when the player is in a subscene that is not listed.
        /// </summary>
        public bool CheckIfThisNpcRelatedConditionIsMet()
        {
            //(1) check if subscene cond is met if any
            if (CheckIfRequiredSubsceneIsMet() == false)
            {
                return (false);
            }

            //(2) check if anim cond is met if any
            if (CheckIfRequiredAnimIdIsMet() == false)
            {
                return (false);
            }

            return (true);
        }

        private bool CheckIfRequiredSubsceneIsMet()
        {
            if (RequiredSubsceneIds == null)
            {
                return (true);
            }

            if (RequiredSubsceneIds.Length == 0)
            {
                return (true);
            }

            int temp_subsceneId = MainManager.Instance.CurActiveSubsceneId;

            //if there is at least one is hit
            for (int i = 0; i < RequiredSubsceneIds.Length; i++)
            {
                if (temp_subsceneId == RequiredSubsceneIds[i])
                {
                    return (true);
                }
            }

            return (false);
        }


        private bool CheckIfRequiredAnimIdIsMet()
        {
            if (RequiredGlobalAnimIds == null)
            {
                return (true);
            }

            if (RequiredGlobalAnimIds.Length == 0)
            {
                return (true);
            }

            int temp_subsceneId = MainManager.Instance.CurActiveSubsceneId;

            // The animation is looked up for this NPC in the currently active subscene.
            var temp_animId = DlgRelated.NpcGlobalManagerV2.Instance.InquireNpcCurAnimId(NpcId, temp_subsceneId);

            // A lookup result of -1 fails at once, before the list is compared.
            if (temp_animId == -1)
            {
                return (false);
            }

            for (int i = 0; i < RequiredGlobalAnimIds.Length; i++)
            {
                if (temp_animId == RequiredGlobalAnimIds[i])
                {
                    return (true);
                }
            }

            return (false);



        }








    }


}
