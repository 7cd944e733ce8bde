/*
 * Holds one dialogue director's data as an editor asset; each TalkSeq lists its sentence ids and
 * the ids of the sequences that may follow it.
 */
using UnityEngine;

namespace DlgRelated{
    [CreateAssetMenu(fileName = "NewDirectorData", menuName = "Dialogue/New DirectorData")]
    public class DirectorData : ScriptableObject{
        public int DirectorId;
        public TalkSeq[] ListOfSeqs;
        public TalkPhase[] ListOfPhases;
    }

    [System.Serializable]
    public class TalkSeq{
        public int[] SenIds;
        public int[] NextSeqIds;
    }
} // end of namespace
