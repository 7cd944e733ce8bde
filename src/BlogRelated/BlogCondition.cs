/*
 * Decides whether a blog entry is unlocked by checking live game state: which items the player
 * owns, event triggers and their waited-day rules, and an NPC's subscene and animation. Each check
 * method stands alone and returns false at the first unmet entry, so callers combine the results
 * themselves. Most of them count a null or empty array as met. The festival flag only tells
 * whether a festival condition is set; it does not compare dates.
 */
using UnityEngine;

namespace BlogRelated
{
    [System.Serializable]
    public class BlogCondition
    {
        public BlogEventRelatedCondition[] blogEventConditions;
        public BlogNpcRelatedCondition[] blogNpcConditions;

        public BlogItemRelatedCondition[] itemConditions;

        public BlogFestivalTimeCondition festivalTimeCondition;

        public bool isDailyBlog;

        /// <summary>
        /// False when no festival condition is assigned; otherwise it takes that condition's own
        /// flag, whatever the date.
        /// </summary>
        public bool IsFestivalBlog
        {
            get
            {
                if (festivalTimeCondition != null)
                {
                    return (festivalTimeCondition.IsFestivalBlog);
                }

                return (false);
            }
        }

        /// <summary>
        /// Met only if the player holds at least one of every listed item; a null list counts as
        /// met.
        /// </summary>
        public bool CheckIfAllRequiredItemsAreObtained()
        {
            if (itemConditions == null)
            {
                return (true);
            }

            for (int i = 0; i < itemConditions.Length; i++)
            {
                // A count of zero fails the whole check at once, and the remaining items are not
                // queried.
                if (PlayerDataManager.Instance.GetTheCountsOfCertainItem(itemConditions[i].RequiredItemID) == 0)
                {
                    return (false);
                }
            }

            return (true);
        }


        /// <summary>
        /// But this cond does not check event-related-time..
        /// </summary>
        /// <returns></returns>
        public bool CheckIfAllTriggeredEventsAreMet()
        {
            if (blogEventConditions == null)
            {
                return (true);
            }

            // Tests only each entry's trigger event, not its waited-day rule; use
            // CheckEventRelatedTimeCondition when the day count matters.
            foreach (var item in blogEventConditions)
            {
                if (item.CheckIfTriggerEventConditionIsMet() == false)
                {
                    return (false);
                }
            }
            return (true);
        }

        private bool CheckSubsceneCondition(int cur_subscene_id)
        { 
            return (false);
        }



        /// <summary>
        /// this trigger both event-condition and event-related-time-condition
        /// </summary>
        /// <returns></returns>
        public bool CheckEventRelatedTimeCondition()
        {
            //======for triggered events condition, and event-related-time-condition=======
            if (blogEventConditions.Length != 0)
            {
                // Each entry applies its own mode. When its xday ID is 0 this is the plain trigger
                // check. When the ID is positive the days since the event must also have passed.
                // So one entry with a pending wait blocks the whole blog.
                foreach (var item in blogEventConditions)
                {
                    if (item.CheckIfEventRelatedTimeConditionIsMet() == false)
                    {
                        return (false);
                    }
                }
            }

            return (true);
        }

        /// <summary>
        /// All NPC conditions must hold together; each one checks its own subscene and animation.
        /// </summary>
        public bool CheckNpcRelatedCondition()
        { 
            if (blogNpcConditions == null)
            {
                return (true);
            }

            if (blogNpcConditions.Length == 0)
            { 
                return (true);
            }

            for (int i = 0; i < blogNpcConditions.Length; i++)
            {
                if (blogNpcConditions[i].CheckIfThisNpcRelatedConditionIsMet() == false)
                {
                    return (false);
                }
            }

            return (true);
        }



    }


}
