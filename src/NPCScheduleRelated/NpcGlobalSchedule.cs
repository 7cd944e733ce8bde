/*
 * Answers where NPCs should be at the current game hour. Each query reads GameTimer's current hour
 * and asks a SingleNpcGlobalSchedule entry which subscene that hour maps to. It can look up one
 * NPC by id, or gather every NPC whose schedule points at a given subscene.
 */
using System.Collections.Generic;
using UnityEngine;


namespace NPCScheduleRelated
{
    [CreateAssetMenu(fileName = "NewNPCSchedule", menuName = "Dialogue/New NPC Schedule")]
    public class NpcGlobalSchedule : ScriptableObject


    {
        public SingleNpcGlobalSchedule[] NpcSchedules;




        public int FindWhereTheNpcIsForNow(int npc_id)
        {
            // find the daily-schedule of the given npc
            SingleNpcGlobalSchedule reference_schedule = FindNpcById(npc_id);
            if (reference_schedule == null)
            {
                Debug.LogError("cannot find npc-id(" + npc_id + ") in npc-schedule");
                // -1 means the id has no schedule entry; the error is only logged, never thrown.
                return -1;
            }


            // find where that npc should be right now, according to its schedule
            int cur_time = GameTimer.Instance.CurrentTimeInHour;
            return reference_schedule.FindWhereIamForTheGivenTime(cur_time);
        }



        public List<int> GetAllAvailableNpcsForTheSpecifiedSubscene(int subscene_id)
        {
            List<int> available_npc_list = new List<int>();

            int cur_time = GameTimer.Instance.CurrentTimeInHour;

            // Npc 1 is added before any schedule is checked, so it is listed for every subscene;
            // e.g. if only npc 5 maps to subscene 2 at this hour, the result is [1, 5].
            available_npc_list.Add(1);

            foreach (SingleNpcGlobalSchedule each_schedule in NpcSchedules)
            {
                int desired_subscene = each_schedule.FindWhereIamForTheGivenTime(cur_time);

                if (subscene_id == desired_subscene)
                {
                    available_npc_list.Add(each_schedule.NpcId);
                }
            }

            return available_npc_list;
        }



        private SingleNpcGlobalSchedule FindNpcById(int npc_id)
        {
            foreach (var each_schedule in NpcSchedules)
            {
                if (each_schedule.NpcId == npc_id)
                {
                    return each_schedule;
                }
            }
            // The first match wins, so later entries with a duplicate id are never reached.
            return null;
        }
    }
}
