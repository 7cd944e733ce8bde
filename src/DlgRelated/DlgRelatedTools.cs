/*
 * Runs the branching conversation of one director over data from DlgXMLDataManager, and also
 * provides a touch tap detector. A DirectorAssistant loads its conversation by director id,
 * collects the speakers that appear in it and orders its talk phases by priority. A caller asks
 * CheckIfAnySuitableConversation about a clicked NPC, lets SetupConversation pick a starting
 * sequence, then steps through sentences with the get, proceed, end and decision checks; at a
 * decision it lists the choices and resumes with SetupNextTalkBasedOnChoice. The position is the
 * current TalkSeq plus an index into its SenIds, and sequences link to each other through
 * NextSeqIds, which index into ListOfSeqs. ClickDetector is polled each frame and raises
 * IsClickAction for one update after a short, still tap.
 */
using System.Collections.Generic;
using UnityEngine;
using XMLDataLoaderRelated;

namespace DlgRelated
{
    public class DirectorAssistant
    {
        // director components
        protected XMLDataLoaderRelated.DlgEvent myConversationContent;
        protected DirectorData myDirectorData;
        protected List<int> myRelevantNpcIdList;
        /// <summary>
        /// Holds indexes into myDirectorData.ListOfPhases, ordered from lowest to highest
        /// PriorityLevel.
        /// </summary>
        protected int[] mySortedTalkPhaseIdxList;

        public int DirectorID { get; private set; }
        public bool IsStarted { get; private set; }

        public DirectorAssistant(DirectorData director_data)
        {
            DirectorID = director_data.DirectorId;
            myDirectorData = director_data;

            Init();
        }
        public void Init()
        {
            LoadMyConversation();
            // IsStarted is set even when loading failed, because that failure is only logged.
            IsStarted = true;

            FindMyRelevantNpc();
            SortTalkPhasePriority();
            
            // This subscription is removed in the finalizer.
            if (LocalizationManager.Instance!=null)
            { LocalizationManager.Instance.onLanguageChangeHandler += OnLanguageChangeReloadConversation; }
        }

        ~DirectorAssistant()
        {
            if (LocalizationManager.Instance != null)
            { LocalizationManager.Instance.onLanguageChangeHandler -= OnLanguageChangeReloadConversation; }
        }

        private void LoadMyConversation()
        {
            // A negative id is rejected before the lookup, and any previously loaded content is
            // left in place.
            if (DirectorID < 0) { Debug.LogError("Invalid conversation ID: " + DirectorID.ToString()); return; }
            myConversationContent = DlgXMLDataManager.Instance.LoadDlgOfTheSpecifiedDirector(DirectorID);
            if (myConversationContent == null) { Debug.LogError("cannot load conversation for ID: " + DirectorID.ToString()); }
        }

        private void FindMyRelevantNpc()
        {
            // Collects distinct speaker ids in order of first appearance, used as a quick filter
            // before phase matching; this reads myConversationContent, so it relies on the load
            // having found data.
            myRelevantNpcIdList = new List<int>();
            foreach (var dlg_sen in myConversationContent.mySentenceList)
            {
                int cur_speaker_id = dlg_sen.speakerID;
                if (!myRelevantNpcIdList.Contains(cur_speaker_id))
                { myRelevantNpcIdList.Add(cur_speaker_id); }
            }
        }

        private void SortTalkPhasePriority()
        {
            // loop thru N phases
            var unsortedList = new List<TalkPhase>();
            int count = myDirectorData.ListOfPhases.Length;
            for (int i = 0; i < count; i++)
            {
                var item = myDirectorData.ListOfPhases[i];
                // TalkPhase is a class, so this stamps the original array index onto the array's
                // own phase objects; equality, hashing and the later lookups all rely on it.
                item.PhaseId = i;
                unsortedList.Add(item);
            }

            // Sorts ascending by PriorityLevel through TalkPhase.CompareTo. List.Sort is not
            // stable, so phases of equal priority have no fixed order. Example: priorities [2,5,1]
            // give the index list [2,0,1].
            unsortedList.Sort(); // auto-sort

            mySortedTalkPhaseIdxList = new int[count];
            for (int i = 0; i < count; i++)
            {
                mySortedTalkPhaseIdxList[i] = unsortedList[i].PhaseId;
            }
        }

        private bool CheckIfIsRelevantNpc(int npc_id)
        {
            return myRelevantNpcIdList.Contains(npc_id);
        }

        #region SentenceRelated
        private void OnLanguageChangeReloadConversation(object sender, System.EventArgs e)
        {
            LoadMyConversation();
        }

        public SingleSentence GetSingleSentenceFromLoadedContent(int sen_ID)
        {
            SingleSentence ret_sen = new SingleSentence();
            // in the case of invalid xml loading
            if (myConversationContent == null) { Debug.LogError("cannot load content from xml"); LoadMyConversation(); }

            // Sentences are matched by their phaseID field against the requested sentence id.
            DlgEventSingleSentence found_one = myConversationContent.mySentenceList.Find(x => x.phaseID == sen_ID);
            if (found_one == null)
            {
                Debug.LogError("attempting to load sen-" + sen_ID.ToString() + " but returns null");
                // Never returns null: a missing sentence yields a default record with speakerID -1
                // and content "NA".
                return ret_sen;
            }

            ret_sen.sentenceID = sen_ID;
            ret_sen.hasEvent = found_one.hasEvent;
            ret_sen.eventTriggerStatus = found_one.eventState;
            ret_sen.speakerID = found_one.speakerID;
            ret_sen.speakerName = found_one.speakerName;
            ret_sen.content = found_one.sentenceContent;
            ret_sen.eventID = found_one.eventID;

            return ret_sen;
        }
        #endregion

        private TalkPhase FindIfThereIsAnyTalkPhaseMatched(int clicked_npc_id)
        {
            // loop from the highest priority
            for (int i = mySortedTalkPhaseIdxList.Length - 1; i >= 0; i--)
            {
                // Walks the sorted list backwards, so the highest priority is tried first. The
                // first phase whose conditions hold and which has a start sequence opened by this
                // NPC wins. With the list [2,0,1], phase 1 is checked first.
                int cur_talk_id = mySortedTalkPhaseIdxList[i];
                TalkPhase talkPhase = myDirectorData.ListOfPhases[cur_talk_id];

                if (talkPhase.CheckIfAllConditionsAreMatched(clicked_npc_id))
                {
                    Debug.Log("talk-"+cur_talk_id.ToString() +" ("+ talkPhase.Description + ") matched. prior-lvl:" + talkPhase.PriorityLevel.ToString() + ". checking first speaker-id...");

                    if (CheckIfStartsWithSpecifiedNpcInTalkPhase(clicked_npc_id , talkPhase))
                    {
                        Debug.Log("first speaker-id (" + clicked_npc_id.ToString() + ") matched.");
                        return talkPhase;
                    }
                }
            }
            Debug.Log("cannot find a suitable talk phase for npc-" + clicked_npc_id.ToString());
            return null;
        }
        // check if the start-seq-id matches
        private bool CheckIfStartsWithSpecifiedNpcInTalkPhase(int npc_id, TalkPhase talk_phase)
        {
            // loop thru all possible start-seq-id
            foreach(int start_seq_id in talk_phase.StartSeqIds)
            {
                // Only the upper bound is checked, and an out-of-range id ends the whole check
                // with false instead of moving on to the next id.
                if (start_seq_id >= myDirectorData.ListOfSeqs.Length)
                { Debug.LogError("talk (" + talk_phase.Description + ") has invalid start-seq-id-" + start_seq_id.ToString()); return false; }

                // check the start sen-id of the start-seq-id
                int first_sen_id = myDirectorData.ListOfSeqs[start_seq_id].SenIds[0];
                // A sequence can start here only if the speaker of its first sentence is the
                // clicked NPC.
                var first_dlg = GetSingleSentenceFromLoadedContent(first_sen_id);

                // check speaker
                if (npc_id == first_dlg.speakerID)
                { return true; }// found
                // loop end
            }
            return false; // cannot find, it means none of the seqs start
        }

        public TalkSeq CurTalkSeq { get;protected set; }
        public int CurIndexInCurTalkSeq { get;protected set; }

        public TalkPhase CheckIfAnySuitableConversation(int npc_id)
        {
            // An NPC who never speaks in this conversation is rejected without evaluating any
            // phase conditions.
            if (!CheckIfIsRelevantNpc(npc_id)) { return null; }
            return FindIfThereIsAnyTalkPhaseMatched(npc_id);
        }

        public void SetupConversation(int npc_id, TalkPhase found_phase)
        {
            // find seq-id and set data
            CurTalkSeq = FindOneStartSequence(npc_id, found_phase);
            // The position starts at the first sentence, which belongs to the clicked NPC.
            CurIndexInCurTalkSeq = 0;
        }

        // return true if a regular seq is all done and need to setup a new one based on the decision
        public bool SetupNextTalkBasedOnChoice(int choice_sen_id)
        {
            // due to speaker_diff rule, this should always happen due to a player stops talking
            int cur_seq_sen_count = CurTalkSeq.SenIds.Length;
            // Mid-sequence case: the choice must be the next sentence, so the index jumps two
            // places, past the player's line to the reply. Example: SenIds [5,8,9] at index 0 with
            // choice 8 moves to index 2 and returns true. An unexpected id is logged, leaves the
            // index unchanged and still returns true.
            if (CurIndexInCurTalkSeq < cur_seq_sen_count - 1)
            {
                if (CurTalkSeq.SenIds[CurIndexInCurTalkSeq + 1] == choice_sen_id)
                { CurIndexInCurTalkSeq += 2; }
                else { Debug.LogError("picking a sen-id (" + choice_sen_id.ToString() + ") not expected."); }
                return true;
            }

            // Check if a new sen-id matches a seq-id's first sen-id  
            // 因为如果上一句是npc只有单一output 且end那就一定不会走到这一步。所以如果走到这一步，只可能是 cur seq结尾+多nextseq 的情况
            int decided_start_seq_id = FindNexSeqIdBasedOnStartSenId(choice_sen_id);
            // End-of-sequence case: moves into the next sequence whose first sentence is the
            // picked one. Example: with NextSeqIds [3,4], where sequence 4 opens with the choice,
            // CurTalkSeq becomes sequence 4.
            CurTalkSeq = myDirectorData.ListOfSeqs[decided_start_seq_id];

            // check if the speaker of the second sentence is already player
            if (CurTalkSeq.SenIds.Length > 1)
            { CurIndexInCurTalkSeq = 1; }
            else
            {
                // Index 1 skips the choice sentence itself. A sequence made only of the choice
                // instead continues at the start of its first next sequence.
                int jump_seq_id = CurTalkSeq.NextSeqIds[0];
                CurTalkSeq = myDirectorData.ListOfSeqs[jump_seq_id];
                CurIndexInCurTalkSeq = 0;
            }
            // Returning false signals that the position moved into another sequence.
            return false;
        }
        // enter here only if the new sen-id is already cached
        private int FindNexSeqIdBasedOnStartSenId(int target_start_sen_id)
        {
            for (int i = 0; i < CurTalkSeq.NextSeqIds.Length; i++)
            {
                int tmp_next_seq_id = CurTalkSeq.NextSeqIds[i];
                int first_sen_id = myDirectorData.ListOfSeqs[tmp_next_seq_id].SenIds[0];
                if (target_start_sen_id == first_sen_id) { return tmp_next_seq_id; } // found
            }

            int error_seq_id = FindIdxOfCurTalkSeq();
            Debug.LogError("cannot find seq-id based on start_sen_id-" + target_start_sen_id.ToString() + " in cur talk-seq-" + error_seq_id.ToString());
            // Logs the failure and returns -1 when no next sequence starts with the given
            // sentence.
            return -1;
        }
        int FindIdxOfCurTalkSeq()
        {
            for(int i = 0; i < myDirectorData.ListOfSeqs.Length; i++)
            {
                // A reference comparison finds the exact ListOfSeqs entry held in CurTalkSeq; the
                // result is used only in the error message.
                if (ReferenceEquals(CurTalkSeq, myDirectorData.ListOfSeqs[i]))
                { return i; }
            }
            Debug.LogError("cannot find cur-seq-id");
            return -1;
        }
        TalkSeq FindOneStartSequence(int npc_id, TalkPhase found_phase)
        {
            var available_start_seq_idx_list = new List<int>();

            // loop thru all possible start-seqs
            foreach (int start_seq_id in found_phase.StartSeqIds)
            {
                // get the first sen id
                int first_sen_id = myDirectorData.ListOfSeqs[start_seq_id].SenIds[0];
                SingleSentence first_dlg_sen = GetSingleSentenceFromLoadedContent(first_sen_id);
                // check the speaker
                if (npc_id == first_dlg_sen.speakerID)
                {
                    available_start_seq_idx_list.Add(start_seq_id);
                }
                // loop end
            }

            // select a random start if candidate seqs are found
            int rand_idx = Random.Range(0, available_start_seq_idx_list.Count);
            // The int overload of Random.Range excludes its maximum, so each candidate can be
            // drawn. At least one candidate is expected, which holds when found_phase came from
            // CheckIfAnySuitableConversation for the same NPC.
            int random_selected_start_seq_id = available_start_seq_idx_list[rand_idx];

            return myDirectorData.ListOfSeqs[random_selected_start_seq_id];
        }

        public SingleSentence GetTheCurSentenceOfCurTalkSequence()
        {
            int cur_seq_sen_count = CurTalkSeq.SenIds.Length;
            if (CurIndexInCurTalkSeq >= cur_seq_sen_count)
            {
                Debug.LogError("going outside of current talk seq. cur-idx=" + CurIndexInCurTalkSeq.ToString());
                // Returns null only when the index has run past the end of the sequence.
                return null;
            }

            // sentence id for one sentence
            int one_sen_id = CurTalkSeq.SenIds[CurIndexInCurTalkSeq];
            return GetSingleSentenceFromLoadedContent(one_sen_id);
        }

        public void LinearlyProceedToNextSentence()
        {
            int cur_seq_sen_count = CurTalkSeq.SenIds.Length;
            // Advances within the sequence or, at the last sentence, follows the first next
            // sequence. That step needs a non-empty NextSeqIds, which is the case
            // CheckIfCurSentenceIsTheEndOfTheTalk reports.
            if (CurIndexInCurTalkSeq < cur_seq_sen_count - 1)
            { CurIndexInCurTalkSeq++; }
            else if (CurIndexInCurTalkSeq == cur_seq_sen_count - 1)
            {
                int next_seq_id = CurTalkSeq.NextSeqIds[0];
                CurTalkSeq = myDirectorData.ListOfSeqs[next_seq_id];
                CurIndexInCurTalkSeq = 0;
            }
            else
            { Debug.LogError("cur idx " + CurIndexInCurTalkSeq.ToString() + " already moving out of allowable range."); }
        }

        public bool CheckIfCurSentenceIsTheEndOfTheTalk()
        {
            int cur_seq_sen_count = CurTalkSeq.SenIds.Length;
            // The talk ends only at the last sentence of a sequence that has no next sequences.
            if (CurIndexInCurTalkSeq == cur_seq_sen_count - 1 && CurTalkSeq.NextSeqIds.Length == 0)
            { return true; }
            return false;
        }

        public bool CheckIfNextSentenceIsDecisionPoint()
        {
            int cur_seq_sen_count = CurTalkSeq.SenIds.Length;
            if (CurIndexInCurTalkSeq < cur_seq_sen_count - 1)
            {
                // if next is not a choice, then it must be npc
                int next_sen_id = CurTalkSeq.SenIds[CurIndexInCurTalkSeq + 1];
                // speakerID 0 marks the player, so a player line next means a decision with a
                // single option.
                if (GetSingleSentenceFromLoadedContent(next_sen_id).speakerID == 0) // player
                { return true; }
            }
            else if (CurIndexInCurTalkSeq == cur_seq_sen_count - 1)
            {
                // if cur is the last one in a seq, the following could not be in the same seq.
                // if it has more than 1 possible next seq, it must be a decision
                if (CurTalkSeq.NextSeqIds.Length > 1) { return true; }
                // if it has only 1 next seq, then check if the speaker of that new seq is player
                // invalid scenario: this is a decision itself
                else if (CurTalkSeq.NextSeqIds.Length == 1)
                {
                    // A single next sequence is a decision only if its first sentence belongs to
                    // the player.
                    int next_seq_id = CurTalkSeq.NextSeqIds[0];
                    int first_sen_id = myDirectorData.ListOfSeqs[next_seq_id].SenIds[0];
                    // if the first sen is player
                    if (GetSingleSentenceFromLoadedContent(first_sen_id).speakerID == 0) // player
                    { return true; }
                }
            }
            // Example: at the last sentence with NextSeqIds [3], where sequence 3 opens with an
            // NPC line, this returns false and the talk advances normally.
            return false;
        }
        public List<SingleSentence> FindAllChoiceSentencesAtCurrentDecisionPoint()
        {
            var choice_list = new List<SingleSentence>();

            // should have rules not allow multi choice seq
            int cur_seq_sen_count = CurTalkSeq.SenIds.Length;
            // Mirrors CheckIfNextSentenceIsDecisionPoint. Mid-sequence, the only choice is the
            // next sentence; at the end, each next sequence contributes its first sentence, in
            // NextSeqIds order. An index past the end yields an empty list.
            if (CurIndexInCurTalkSeq < cur_seq_sen_count - 1)
            {
                // only one choice next
                int choice_sen_id = CurTalkSeq.SenIds[CurIndexInCurTalkSeq + 1];
                var choice_sen = GetSingleSentenceFromLoadedContent(choice_sen_id);
                choice_list.Add(choice_sen);
            }
            else if (CurIndexInCurTalkSeq == cur_seq_sen_count - 1)
            {
                // multiple decisions
                for (int i = 0; i < CurTalkSeq.NextSeqIds.Length; i++)
                {
                    int next_seq_id = CurTalkSeq.NextSeqIds[i];
                    int one_sen_id = myDirectorData.ListOfSeqs[next_seq_id].SenIds[0];
                    var choice_sen = GetSingleSentenceFromLoadedContent(one_sen_id);
                    choice_list.Add(choice_sen);
                }
            }
            return choice_list;
        }
    }

    public class ClickDetector
    {
        private bool isRecording;
        /// <summary>
        /// In seconds: a touch held still longer than this is not reported as a click.
        /// </summary>
        private float holdTimeThreshold = 0.2f;
        private float holdTime = 0;
        /// <summary>
        /// In seconds: after each release, input is ignored for this long.
        /// </summary>
        private float coolDownTimeThreshold = 0.2f;
        private float coolDownTime = 0;
        private bool IsCoolingDown = false;

        public bool IsClickAction { get;private set; }

        public void UpdateClickDetecting()
        {
            // While the resume waiting page is on, no click is reported and touches are not
            // tracked.
            if (MainManager.Instance.IsResumeWaitingPageOn)
            { IsClickAction = false; return;   }

            // Once recording stops, a click reported in the last update is cleared, so
            // IsClickAction stays true for one update only.
            if (!isRecording) { IsClickAction = false; }

            // cool down stage
            if (IsCoolingDown)
            {
                coolDownTime += Time.deltaTime;
                // During the cool-down, the update returns before any touch is read.
                if (coolDownTime > coolDownTimeThreshold) { IsCoolingDown = false; }
                else { return; }
            }
            // normal
            if (Input.touchCount > 0)
            {
                // A new touch restarts recording and resets the hold timer.
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    isRecording = true;
                    IsClickAction = false;
                    holdTime = 0;

                }
            }
            if (isRecording)
            {
                if (Input.touchCount > 0)
                {
                    switch (Input.GetTouch(0).phase)
                    {
                        // Any movement cancels the tap.
                        case TouchPhase.Moved: isRecording = false; break;
                        case TouchPhase.Canceled: isRecording = false; break;
                        case TouchPhase.Stationary: 
                            // Only stationary frames add to holdTime, so the time spent holding
                            // still is what gets measured.
                            holdTime += Time.deltaTime; // add up time
                            break;
                        case TouchPhase.Ended:
                            isRecording = false;
                            IsClickAction = true;

                            IsCoolingDown = true;
                            coolDownTime = 0;

                            // Example: 0.15 s stationary then a release counts as a click; 0.25 s
                            // does not, though the cool-down still starts.
                            if (holdTime > holdTimeThreshold) {
                                IsClickAction = false;
                            }

                            break;
                    }
                }
            }
        }
    }
}
