/*
 * Shows a set of pre-placed choice boxes for a dialogue decision, reports the player's pick and
 * then hides itself. DlgManagerV3 activates the object and calls LoadChoiceSentencesAndShow, which
 * fills the boxes and starts the show animation. A box's click calls OnOneChoiceSelected with its
 * index, which hands the stored sentence id back to DlgManagerV3 and starts the hide animation.
 * When the animation controller reports that the hide has finished, every box and the whole object
 * are deactivated, ready for the next decision.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DlgRelated
{
    public class ChoiceBoxCtrl : MonoBehaviour
    {
        [SerializeField] GameObject[] choiceBoxList;
        [SerializeField] UIRelated.MainPanelAnimCtrl myAnimCtrl; // the indicator of showing up and hiding
        [SerializeField] RectTransform myRectTransToRefresh;

        Text[] choiceTextList;
        /// <summary>
        /// Parallel to choiceBoxList: entry i holds the sentence id shown in box i, and it is
        /// rewritten on each load.
        /// </summary>
        int[] choiceIdList;

        /// <summary>
        /// Set on each load and cleared on the first selection, so further clicks during the hide
        /// animation are ignored.
        /// </summary>
        bool isInteractable;

        // onload
        void Awake()
        {
            InitChoiceBoxes();
            HideAllChoiceBoxes();
        }

        private void Start()
        {
            // The handler is subscribed here and removed in OnDestroy, so the controller stops
            // calling this component once it is destroyed.
            if (myAnimCtrl != null)
            { myAnimCtrl.onHiddenAnimDoneHandler += OnHiddenAnimDone; }
        }

        private void OnDestroy()
        {
            if (myAnimCtrl != null)
            { myAnimCtrl.onHiddenAnimDoneHandler -= OnHiddenAnimDone; }
        }

        // only once: cache the Text component of each choice before-hand
        private void InitChoiceBoxes()
        {
            int choice_count = choiceBoxList.Length;
            choiceTextList = new Text[choice_count];
            choiceIdList = new int[choice_count];
            for (int i = 0; i < choiceBoxList.Length; i++)
            {
                Text cur_text_component = choiceBoxList[i].GetComponentInChildren<Text>();
                // A box without a Text is only logged, and its slot in choiceTextList stays null.
                if (cur_text_component == null) { Debug.LogError("cannot find text in " + choiceBoxList[i].name);continue; }
                choiceTextList[i] = cur_text_component;
            }
        }

        // Load sentence at the start of triggering the talk
        public void LoadChoiceSentencesAndShow(List<SingleSentence> choice_sens)
        {
            int choice_count = choice_sens.Count;

            Debug.Log("choice count: " + choice_count.ToString());
            // Boxes beyond the choice count are hidden, and choices beyond the box count are not
            // shown. Example: 4 boxes and 2 choices fill and show boxes 0 and 1 and hide boxes 2
            // and 3.
            for (int i = 0; i < choiceBoxList.Length; i++)
            {
                if (i < choice_count)
                {
                    choiceTextList[i].text = choice_sens[i].content;
                    choiceIdList[i] = choice_sens[i].sentenceID;
                    choiceBoxList[i].SetActive(true);
                }
                else
                {
                    choiceBoxList[i].SetActive(false);
                }
            }

            isInteractable = true;
            myAnimCtrl.StartFadeInOutAnim(true);
            // Rebuilds the layout immediately, so the container's size reflects the boxes just
            // toggled.
            LayoutRebuilder.ForceRebuildLayoutImmediate(myRectTransToRefresh);
        }

        void HideAllChoiceBoxes()
        {
            foreach (var bar in choiceBoxList) { bar.SetActive(false); }
        }

        void OnHiddenAnimDone(object sender, System.EventArgs e)
        {
            HideAllChoiceBoxes();
            // DlgManagerV3.SetupDecisionPoint turns the object back on before the next load.
            gameObject.SetActive(false);
        }

        public void OnOneChoiceSelected(int choice_box_idx)
        {
            if (!isInteractable)
            {
                return;
            }
            isInteractable = false;

            // Get the choice sentence of the selected box
            int sen_id = choiceIdList[choice_box_idx];
            // do something base on the selected choice
            DlgManagerV3.Instance.OnOneChoiceSelected(sen_id);

            // call ctrl to play hiding anim
            myAnimCtrl.StartFadeInOutAnim(false);
        }
    }
}
