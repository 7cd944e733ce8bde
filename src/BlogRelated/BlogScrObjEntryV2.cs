/*
 * Wraps a blog asset's condition and trigger data so callers can ask whether the blog is eligible
 * and which item or event ids it depends on. The daily and festival flags come straight from the
 * condition. The non-daily check tests items before events and stops at the first failure. The
 * trigger properties expose the event id and the state to set it to.
 */
using DlgRelated;
using UnityEngine;

namespace BlogRelated
{
    [CreateAssetMenu(fileName = "NewBlog", menuName = "Blogs/New Blog ScrObj")]
    public class BlogScrObjEntryV2 : ScriptableObject
    {
        public int myId;

        [SerializeField] private BlogCondition myCondition;
        [SerializeField] private BlogTriggerEvent myEventToTrigger;

        /// <summary>
        /// A daily blog returns false without its item or event requirements being checked, and no
        /// time-related condition is tested here.
        /// </summary>
        public bool CheckIfIsNonDailyBlogAndAllNonTimeRelatedConditionsAreMet()
        {
            if (IsDailyBlog) { return false; }

            if (!myCondition.CheckIfAllRequiredItemsAreObtained())
            {
                return false;
            }
            if (!myCondition.CheckIfAllTriggeredEventsAreMet())
            {
                return false;
            }

            return true;
        }

        public bool IsDailyBlog { get {  return myCondition.isDailyBlog; } }

        public bool IsFestivalBlog {  get { return myCondition.IsFestivalBlog; } }

        public bool CheckIfFestivalTimeConditionIsMet() 
        { 
            // A non-festival blog reports false and never reads festivalTimeCondition.
            if(!IsFestivalBlog) { return false; }
            return myCondition.festivalTimeCondition.CheckIfConditionIsMet();
        }

        public bool CheckIfIsRelatedToItem(int item_id)
        {
            // A null item-condition array means the blog depends on no item. Otherwise a linear
            // scan returns true on the first RequiredItemID that matches.
            if(myCondition.itemConditions == null) { return false; }

            int itemCondSize = myCondition.itemConditions.Length;
            for(int i = 0; i < itemCondSize; i++)
            {
                if(myCondition.itemConditions[i].RequiredItemID == item_id)
                {
                    return true;
                }
            }
            return false;
        }

        public bool CheckIfIsRelatedToEvent(int event_id)
        {
            // Same null guard and first-match scan as the item check, comparing each condition's
            // EventID.
            if (myCondition.blogEventConditions == null) {  return false; }

            int eventCondSize = myCondition.blogEventConditions.Length;
            for(int i = 0; i < eventCondSize; i++)
            {
                if(myCondition.blogEventConditions[i].triggerEventCondition.EventID == event_id)
                {
                    return true;
                }
            }
            return false;
        }

        public bool CheckEventRelatedTimeCondition()
        {
            return myCondition.CheckEventRelatedTimeCondition();
        }

        public bool CheckNpcRelatedCondition()
        {
            return myCondition.CheckNpcRelatedCondition();
        }


        public bool HasEventToTrigger { get { return myEventToTrigger.hasEventToTrigger; } }
        public int EventId { get { return myEventToTrigger.EventID; } }
        public int DesiredEventState { get { return myEventToTrigger.DesiredState; } }
    }
}
