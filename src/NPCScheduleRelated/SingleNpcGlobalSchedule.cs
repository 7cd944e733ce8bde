using UnityEngine;

namespace NPCScheduleRelated{
    [System.Serializable]
    public class SingleNpcGlobalSchedule{
        public int NpcId;
        public SingleTimeFrameSchedule[] timeFrames;

        /// <summary>
        /// The first frame whose inclusive hours contain cur_hour wins, so overlaps resolve by
        /// array order; (9, 17) matches 9 through 17.
        /// </summary>
        public int FindWhereIamForTheGivenTime(int cur_hour){
            foreach(SingleTimeFrameSchedule time_frame in timeFrames){
                var start_end_inclusive = time_frame.StartEndHourInclusive; // let us access it a bit faster.
                if(cur_hour >= start_end_inclusive.x && cur_hour <= start_end_inclusive.y){
                    return time_frame.SubsceneId;
                }
            }

            // if not in any time-schedule, return -1
            return -1;
        }
    }

    [System.Serializable]
    public class SingleTimeFrameSchedule{
        /// <summary>
        /// A frame with x greater than y never matches, so a frame cannot wrap past midnight.
        /// </summary>
        public Vector2Int StartEndHourInclusive; // the same day
        public int SubsceneId; // the subscene where the NPC serves
    }
} // end of namespace
