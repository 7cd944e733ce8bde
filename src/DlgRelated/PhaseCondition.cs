/*
 * Decides whether a dialogue phase applies, and all its requirements must pass. When blogRequired
 * is set, that blog entry must be activated. When an NPC and animations are configured, the
 * clicked NPC must be playing one of them. Every event condition must also hold.
 */
using UnityEngine;
using BlogRelated;

namespace DlgRelated
{
    [System.Serializable]
    public class PhaseCondition
    {
        [System.Serializable]
        public class NpcAnimCondition
        {
            /// <summary>
            /// A value of 0 or below, or an empty AnimGlobalIds, switches the animation requirement
            /// off.
            /// </summary>
            public int NpcId = -1;  //remind to set this
            public int[] AnimGlobalIds;
        }

        [System.Serializable]
        public class XdayCondition
        {
            public int XdayStart;
            public int XdayEnd;
        }

        public GameEventRelated.EventCondition[] myEventConditions;
        public NpcAnimCondition myNpcAnimCondition;
        public BlogScrObjEntryV2 blogRequired;

        public bool CheckIfAllConditionsAreMatched(int clicked_npc_id)
        {
            if(blogRequired != null)
            {
                if (!CheckIfRequiredBlogIsActivated())
                    return false;
            }

            if (myNpcAnimCondition.NpcId > 0 && myNpcAnimCondition.AnimGlobalIds.Length > 0)
            {
                if (!CheckIfAnimConditionIsMatched(clicked_npc_id))
                    return false;
            }

            if(!CheckIfEventConditionsAreMatched())
                return false;

            return true;
        }

        private bool CheckIfRequiredBlogIsActivated()
        {
            return BlogActivationManager.Instance.CheckIfBlogIsActivated(blogRequired.myId);
        }

        private bool CheckIfAnimConditionIsMatched(int clicked_npc_id)
        {
            // If the condition names a different NPC than the one clicked, the whole phase fails
            // instead of skipping this check. Otherwise the NPC's current animation in the active
            // subscene must be one of the listed ids.
            if(myNpcAnimCondition.NpcId == clicked_npc_id && myNpcAnimCondition.AnimGlobalIds.Length > 0)
            {
                int curactive_anim_id = NpcGlobalManagerV2.Instance.InquireNpcCurAnimId(clicked_npc_id, MainManager.Instance.CurActiveSubsceneId);
                for(int i=0; i< myNpcAnimCondition.AnimGlobalIds.Length; i++)
                {
                    if(myNpcAnimCondition.AnimGlobalIds[i] == curactive_anim_id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool CheckIfEventConditionsAreMatched()
        {
            // No event conditions means this part passes; otherwise the first unmet condition
            // fails it.
            if (myEventConditions.Length == 0)
                return true;

            foreach(GameEventRelated.EventCondition event_c in myEventConditions)
            {
                if (!event_c.CheckIfConditionIsMatched())
                    return false;
            }

            return true;
        }

    }
}
