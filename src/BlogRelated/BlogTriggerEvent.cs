/*
 * Serializable record of an event ID and the state it should be set to, plus a flag for whether
 * any event is to be triggered.
 */
using UnityEngine;

namespace BlogRelated
{
    [System.Serializable]
    public class BlogTriggerEvent
    {
        public bool hasEventToTrigger;
        public int EventID;
        public int DesiredState;
    }


}
