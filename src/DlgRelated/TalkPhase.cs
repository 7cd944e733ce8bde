/*
 * Describes one talk phase: its priority, the sequences it may start with, and its condition gate.
 * Phases sort by PriorityLevel, while equality and the hash use PhaseId, which DirectorAssistant
 * sets to the phase's array index. Until then every phase has PhaseId 0, and all phases compare
 * equal.
 */
using System;
using UnityEngine;

namespace DlgRelated
{
    [Serializable]
    public class TalkPhase : IEquatable<TalkPhase>, IComparable<TalkPhase>
    {
        public int PriorityLevel;
        public int[] StartSeqIds;
        public PhaseCondition Condition;
        public string Description;

        // Try if this phase can be used.
        public bool CheckIfAllConditionsAreMatched(int clicked_npc_id)
        {
            return Condition.CheckIfAllConditionsAreMatched(clicked_npc_id);
        }

        #region PhaseComparison
        public int PhaseId {get;set;}
        /// <summary>
        /// Orders ascending by PriorityLevel and places null first. Example: comparing priority 2
        /// with priority 5 gives a negative value, so the priority-5 phase sorts later.
        /// </summary>
        public int CompareTo(TalkPhase compareTalkPhase)
        {
            // A null value means that this object is greater.
            if (compareTalkPhase == null)
                return 1;

            else
                return this.PriorityLevel.CompareTo(compareTalkPhase.PriorityLevel);
        }

        public override int GetHashCode() { return PhaseId; }
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            TalkPhase objAsPhase = obj as TalkPhase;
            if (objAsPhase == null) return false;
            else return Equals(objAsPhase);
        }

        public bool Equals(TalkPhase other)
        {
            if (other == null) return false;
            return (this.PhaseId.Equals(other.PhaseId));
        }
        #endregion
    }

}
