using System.Collections.Generic;
using UnityEngine;


namespace NPCScheduleRelated
{
    [CreateAssetMenu(fileName = "NewNpcSpotTable", menuName = "Dialogue/New NPC Spot Table")]
    public class NpcSpotAnimTable : ScriptableObject

    // give a list of anim-id + spot-id to a certain npc at npc-spot-manager
    // notion of "twin npc" is contained inside it
    {
        public int NpcId;   // in the environment of TuanZi, is just one npc
        public int SubsceneId;

        public bool hasTwinNpc;
        public int twinNpcId;

        public NpcSingleSpotAnim[] Spots;









        /// <summary>
        /// Returns -1 with neutral outputs when no spot fits; otherwise a non-negative anim ID and
        /// the spot it uses.
        /// </summary>
        public int RandomlyFindOneAnimBasedOnCurTime(
            List<int> available_spots, out int used_spot_id, out bool need_negtive_sign, out float anim_bias_z, out int anim_sorting_order)
        {
            // Whole hour from GameTimer; each spot's availability is checked against it.
            int cur_time = GameTimer.Instance.CurrentTimeInHour;

            List<int> attempt_spots_idx = new List<int>();
            for (int i = 0; i < Spots.Length; i++)
            {
                // check if this table has the "available-spots" that might be used by other npcs (this table does not control it)
                if (Spots[i].CheckIfIamAvailable(cur_time) && available_spots.Contains(Spots[i].SpotId))
                {
                    // A spot qualifies only if it is available at the current hour and also listed
                    // in available_spots.
                    attempt_spots_idx.Add(i);
                }
            }


            if (attempt_spots_idx.Count == 0)
            {
                used_spot_id = -1; need_negtive_sign = false; anim_bias_z = 0f; anim_sorting_order = 0;
                return -1;
            }

            // find a random spot, this spot is determined in this table
            int spot_idx = attempt_spots_idx[Random.Range(0, attempt_spots_idx.Count)];
            used_spot_id = Spots[spot_idx].SpotId;

            // find a random anim, this is determined by the chosen spot
            int anim_idx = Spots[spot_idx].RandomOneAnimIndex();
            int anim_id = Spots[spot_idx].AnimList[anim_idx];


            // assign other output variables
            need_negtive_sign = (anim_id < 0);
            anim_bias_z = Spots[spot_idx].BiasZ;
            anim_sorting_order = Spots[spot_idx].SortingOrder;


            // The sign of a stored anim ID becomes need_negtive_sign and is dropped here: -3
            // returns 3 with the flag true.
            return Mathf.Abs(anim_id);
        }




    } // end of class






}// end of namespace
