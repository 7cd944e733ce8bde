/*
 * Defines the sentence record used across the dialogue code, and a scene-wide manager that routes
 * dialogue to its views. The first DlgManagerV3 to wake becomes Instance, and later copies destroy
 * their GameObject. Bubble display is delegated to BubbleDlgManager. The start and end of a bubble
 * talk freeze and resume the game through MainManager, while IsDuringDialog tracks the state. A
 * decision point is shown through ChoiceBoxCtrl, and the waiting director is remembered so that
 * the player's pick can be handed back to it.
 */
using System.Collections.Generic;
using UnityEngine;
using SoundRelated;

namespace DlgRelated
{
    [System.Serializable]
    public class SingleSentence
    {
        /// <summary>
        /// These defaults mark an unfilled record; DirectorAssistant returns such a record
        /// unchanged when a sentence id is not found.
        /// </summary>
        public string speakerName = "NA";
        public string content = "NA";
        public int sentenceID = -1; // this use only for choiceCtrl.
        public int speakerID = -1; // this is the firmly linked thing that we are going to use
        public float customizedDelay = -1;

        public bool hasAction = false; // could include event

        //Event
        public bool needToWaitUntilActionDone = false;
        public bool hasEvent = false;
        public int eventTriggerStatus = -1; //0/1/2/3 == none/start/isProcess/end
        public int eventID = -1;
    }
    public class DlgManagerV3 : MonoBehaviour
    {
        public BubbleDlgManager bubbleDlgManager;

        /* ChoiceBox */
        [SerializeField] ChoiceBoxCtrl myChoiceBoxCtrl;

        /* Events */
        public System.EventHandler onOneMainDlgJustLaunchedHandler;

        /* Singleton Instance */
        public static DlgManagerV3 Instance { get; private set; }

        /* Current Status */
        public bool IsDuringDialog { get; private set; }

        /// <summary>
        /// Written by SetupDecisionPoint and read by OnOneChoiceSelected, so a pick goes to the
        /// director that most recently opened a decision.
        /// </summary>
        ConversationDirectorV2 directorWaitingForDecision;

        private void Awake()
        {
            // check singleton
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }

        public void PresentBubble_AllowMultipleBubbles(SingleBubbleDlgData temp_data)
        {
            bubbleDlgManager.InstantiateSingleBubble(temp_data);
        }

        /// <summary>
        /// Clears the existing bubbles first, so the new bubble replaces any that are already
        /// shown.
        /// </summary>
        public void PresentBubble_OneAtOneTime(SingleBubbleDlgData temp_data)
        {
            // clear all
            bubbleDlgManager.ClearAllExistingBubbles();

            bubbleDlgManager.InstantiateSingleBubble(temp_data);
        }

        public bool IsTyping { get { return bubbleDlgManager.IsBubbleTyping; } }
        /// <summary>
        /// True while BubbleDlgManager reports that any bubble exists.
        /// </summary>
        public bool IsShown { get { return bubbleDlgManager.CheckIfAnyBubbleExists(); } }

        public void SkipTypingPhase()
        {
            bubbleDlgManager.SkipTyping();
        }

        #region OnMainDlgDoneEventRelated
        public void OnBubbleTalkDone()
        {
            ClearAllExistingBubbles();
            IsDuringDialog = false;
            // Clears the bubbles and the flag before resuming, mirroring OnBubbleTalkStarts, which
            // freezes first and then sets the flag.
            MainManager.Instance.ResumeEverything();


        }

        public void OnBubbleTalkStarts()
        {
            MainManager.Instance.FreezeForBubbleDialogue();
            IsDuringDialog = true;
        }
        #endregion

        #region ChoiceRelated
        public void SetupDecisionPoint(List<SingleSentence> choice_sens,ConversationDirectorV2 director)
        {
            // The choice box deactivates its own object after its hide animation, so the object is
            // turned back on here before the choices are loaded.
            myChoiceBoxCtrl.gameObject.SetActive(true);
            myChoiceBoxCtrl.LoadChoiceSentencesAndShow(choice_sens);

            directorWaitingForDecision = director;
        }

        public void OnOneChoiceSelected(int sen_id)
        {
            // Called by ChoiceBoxCtrl with the picked sentence id; the waiting director is told
            // first, and then the window sound plays.
            directorWaitingForDecision.OnOneChoiceIsSelected(sen_id);

            SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.OpenWindow, 1f);
        }
        #endregion

        public void ClearAllExistingBubbles()
        {
            if (bubbleDlgManager != null)
            { bubbleDlgManager.ClearAllExistingBubbles(); }
        }
    }
}
