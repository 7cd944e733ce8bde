/*
 * Drives a scene's bubble dialogue through a small phase machine that Update advances each frame.
 * The first Update caches the dialogue manager singleton, builds a DirectorAssistant from the
 * serialized DirectorData, subscribes to every NPC tap event from NPCListManager and moves to
 * Idle. A tap, or VirtuallyClickOneNPC, asks the assistant for a suitable conversation; if one
 * exists, the first bubble is shown and the phase becomes BubbleDlg, where each frame's click
 * either skips typing or advances the talk. A pending decision point parks the machine in
 * DecisionPoint until OnOneChoiceIsSelected resumes it, and the end of the talk returns it to Idle
 * and raises onBubbleDlgDoneHandler.
 */
using System.Collections.Generic;
using UnityEngine;
using GameEventRelated;

namespace DlgRelated
{
    public class ConversationDirectorV2 : MonoBehaviour
    {
        public enum WorkPhase { Init, Idle, BubbleDlg, MainDlg, DecisionPoint };
        public WorkPhase MyWorkPhase { get; private set; }

        [SerializeField] DirectorData myDirectorData;
        DirectorAssistant myAssistant;

        NPCDlgCtrlV4[] listOfNPCs;
        [SerializeField] GameSingleEventV3[] myAttachedEvents;
        DlgManagerV3 myDlgManager;

        ClickDetector myClickDetector;

        /// <summary>
        /// Raised when the player clicks past the last sentence of a bubble talk, after the phase
        /// has already gone back to Idle.
        /// </summary>
        public System.EventHandler onBubbleDlgDoneHandler;
        // Start is called before the first frame update
        void Start()
        {
            MyWorkPhase = WorkPhase.Init;
        }
        private void OnDestroy()
        {
            // listOfNPCs stays null if the object is destroyed before its first Update, so in that
            // case there is nothing to unsubscribe.
            if (listOfNPCs != null)
            {
                foreach (var _eachNpc in listOfNPCs)
                {
                    if (_eachNpc != null)
                    {
                        _eachNpc.onTappingMyselfHandler -= OnOneNPCisClicked;
                    }
                }                
            }
        }
        // Update is called once per frame
        void Update()
        {
            UpdateWorkPhase();
        }
        void UpdateWorkPhase()
        {
            switch (MyWorkPhase)
            {
                case WorkPhase.Init:
                    InitAtFirstUpdate();
                    break;
                case WorkPhase.BubbleDlg:
                    myClickDetector.UpdateClickDetecting();
                    BubbleDlgProcessing();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Runs on the first Update; setting Idle here keeps it from running again, and NPC taps
        /// reach this director only after the subscriptions below are made.
        /// </summary>
        void InitAtFirstUpdate()
        {
            myDlgManager = DlgManagerV3.Instance;
            myAssistant = new DirectorAssistant(myDirectorData);
            MyWorkPhase = WorkPhase.Idle;
            // 用NPC List Mgr取代scene左键控制
            listOfNPCs = NPCListManager.Instance.myNpcCtrls;
            myClickDetector = new ClickDetector();

#region Register NPC Click Event
            foreach (var _eachNpc in listOfNPCs)
            {
                _eachNpc.onTappingMyselfHandler += OnOneNPCisClicked;
            }
#endregion
        }

        /// <summary>
        /// Shows the assistant's current sentence as a single bubble anchored at its speaker, then
        /// applies that sentence's event status, so callers must move the assistant to the wanted
        /// sentence first.
        /// </summary>
        void SetupNextAvailableBubble()
        {
            var _CurSen = myAssistant.GetTheCurSentenceOfCurTalkSequence();
            var _BubbleData = AssembleSingleBubbleData(_CurSen);
            myDlgManager.PresentBubble_OneAtOneTime(_BubbleData);
            CheckAndSetEventStatus(_CurSen);
        }
        SingleBubbleDlgData AssembleSingleBubbleData(SingleSentence sen)
        {
            var _Res = new SingleBubbleDlgData();
            _Res.content = sen.content;
            _Res.speakerName = sen.speakerName;
            _Res.speakerID = sen.speakerID;
            var _InvolvedNpc = GetNPC(sen.speakerID);
            _Res.myAnchorPos = _InvolvedNpc.transAnchorNonMain.position;
            _Res.myAnchorMode = _InvolvedNpc.bubbleAnchorMode;
            return _Res;
        }

        /// <summary>
        /// Per-frame step while in BubbleDlg. While text is still typing, a click only finishes the
        /// typing. Once the line is shown, a decision point after it switches phases without
        /// waiting for a click; otherwise a click plays the click sound and either ends the talk or
        /// advances one sentence.
        /// </summary>
        void BubbleDlgProcessing()
        {
            if (myDlgManager.IsTyping)
            {
                if (myClickDetector.IsClickAction)
                {
                    myDlgManager.SkipTypingPhase();
                }
                return;
            }
            if (myDlgManager.IsShown)
            {                
                if (myAssistant.CheckIfNextSentenceIsDecisionPoint())
                {
                    Debug.Log("next sen is decision point.");
                    SetupForDecisionPoint();
                    return;
                }
                if (myClickDetector.IsClickAction)
                {
                    SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.DlgClick);
                    if (myAssistant.CheckIfCurSentenceIsTheEndOfTheTalk())
                    {
                        myDlgManager.OnBubbleTalkDone();
                        MyWorkPhase = WorkPhase.Idle;
                        onBubbleDlgDoneHandler?.Invoke(this, System.EventArgs.Empty);
                    }
                    else
                    {
                        myAssistant.LinearlyProceedToNextSentence();
                        SetupNextAvailableBubble();
                    }
                }
                return;
            }
        }

#region Event related
        /// <summary>
        /// Sets the status of the first attached event whose EventID equals the sentence's eventID;
        /// a sentence without hasEvent is ignored, and an unmatched ID only logs an error.
        /// </summary>
        void CheckAndSetEventStatus(SingleSentence cur_sen)
        {
            if (cur_sen.hasEvent)
            {
                foreach (GameSingleEventV3 eachEvent in myAttachedEvents)
                {
                    if (eachEvent.EventID == cur_sen.eventID)
                    {
                        eachEvent.SetThisEventStatus(cur_sen.eventTriggerStatus);
                        return;
                    }
                }
                Debug.LogError("cur sen-id (" + cur_sen.sentenceID + ") has event-id (" + cur_sen.eventID +
                ") but not defined in director:" + this.name);
            }
            return;
        }
#endregion
#region Special bubble situation: has decision point
        /// <summary>
        /// Leaving BubbleDlg stops the per-frame click handling, and the choices appear 0.8 seconds
        /// later; Invoke finds the method by its name string, so renaming PresentDecisionPoint
        /// breaks this call without a compile error.
        /// </summary>
        void SetupForDecisionPoint()
        {
            MyWorkPhase = WorkPhase.DecisionPoint;
            // bit slow but must do so such that the previous dlg can be done presenting
            Invoke("PresentDecisionPoint", 0.8f);
        }
        void PresentDecisionPoint()
        {
            var _ChoiceSenList = myAssistant.FindAllChoiceSentencesAtCurrentDecisionPoint();
            myDlgManager.SetupDecisionPoint(_ChoiceSenList, this);
        }
        /// <summary>
        /// Resumes a talk after a choice: the assistant moves to the talk the choice leads to, its
        /// first sentence is shown with its own event applied, then the chosen choice sentence's
        /// event is applied as well, and per-frame processing restarts.
        /// </summary>
        public void OnOneChoiceIsSelected(int choice_sen_id)
        {
            myAssistant.SetupNextTalkBasedOnChoice(choice_sen_id);
            SetupNextAvailableBubble();
            var _CurSen = myAssistant.GetSingleSentenceFromLoadedContent(choice_sen_id);
            CheckAndSetEventStatus(_CurSen);
            MyWorkPhase = WorkPhase.BubbleDlg;
        }
#endregion

#region NPC-click related
        NPCDlgCtrlV4 GetNPC(int npc_id)
        {
            return NPCListManager.Instance.FindNpcById(npc_id);
        }
        public void VirtuallyClickOneNPC(int npc_id)
        {
            var _DestNpc = GetNPC(npc_id);
            OnOneNPCisClicked(_DestNpc, System.EventArgs.Empty);
        }
        // 由NpcCtrl内部的event call这个方法
        // 玩家左键npc，则会触发当前场景中npc目前所在位置含有的conv到一个
        // 找到符合定义的conv达到条件的conv后直接播放
        private void OnOneNPCisClicked(object sender, System.EventArgs e)
        {
            // Taps are ignored while this director's object is inactive or while the dialogue
            // manager reports a dialogue in progress, so a tap cannot restart a running talk.
            if (!this.gameObject.activeInHierarchy)
            {
                return;
            }
            if (myDlgManager.IsDuringDialog)
            {
                return;
            }
            var _Npc = sender as NPCDlgCtrlV4;
            // A null result means this NPC has no conversation that qualifies now; the animation
            // ID read next is used only in the log line.
            var _FoundTalkPhase = myAssistant.CheckIfAnySuitableConversation(_Npc.NpcId);
            int _NpcCurAnimId = NpcGlobalManagerV2.Instance.InquireNpcCurAnimId(_Npc.NpcId, MainManager.Instance.CurActiveSubsceneId);
            Debug.Log("npc-" + _Npc.NpcId + " clicked. anim-id:" + _NpcCurAnimId + ", found-talk?" + (_FoundTalkPhase != null));
            if (_FoundTalkPhase != null)
            {
                myAssistant.SetupConversation(_Npc.NpcId, _FoundTalkPhase);
                SetupNextAvailableBubble();
                MyWorkPhase = WorkPhase.BubbleDlg;
                myDlgManager.OnBubbleTalkStarts();
            }
        }
#endregion
    }
}
