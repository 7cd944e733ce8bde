/*
 * When MyRelevantEventHandling finds the attached event in state 1, it adds itemWindBell to the
 * inventory and moves the event to WaitingForFadeIn.
 */
using UnityEngine;

using GameEventRelated;
using InventoryRelated;

namespace CharacterTalkRelated
{
    public class GEventBaobaoTalk : GEventHasDirector
    {    
        [SerializeField]
        Item itemWindBell;
        
        protected override void MyRelevantEventHandling()
        {
            if (myAttachedEvent.EventState == 1)
            {
                PlayerDataManager.Instance.AddOneItemToInventory(itemWindBell);
                myAttachedEvent.SetThisEventStatus((int)EventStatusGlobalCommon.WaitingForFadeIn);
            }
        }

        
    }
}
