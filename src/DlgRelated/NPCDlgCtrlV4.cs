/*
 * Represents one NPC the player can tap. OnApproachingNPC records where a touch began and starts
 * validation; Update then waits for the first touch to end within 20 screen pixels of that point,
 * which raises onTappingMyselfHandler, and returns to Idle either way. Event scripts can take the
 * NPC off its regular schedule through onExtraConditionsBeingCheckedHandler, and
 * AssignAnimationAndPosition places and animates it.
 */
using System;
using UnityEngine;
using NetworkRelated;
using TouchRelated;

using AdRelated;

namespace DlgRelated
{
    public class NPCDlgCtrlV4 : MonoBehaviour, NPCApproachableInterface, InteractableObjBase
    {
        public enum WorkPhase
        {
            Inactive,
            Idle,
            ValidatingInteraction
        }

        public string NameInEditor;
        public int NpcId;

        public Transform transAnchorNonMain;
        public Transform transAnchorMain;
        public BubbleAnchorMode bubbleAnchorMode;

        public EventHandler onTappingMyselfHandler;
        public EventHandler onExtraConditionsBeingCheckedHandler;

        public bool IsSkippedForRegularSchedule { get; private set; }

        protected WorkPhase myWorkPhase;
        [SerializeField]
        private SpineAnimRelated.SpineAnimCtrl_NPC_Base myAnimCtrl;

        // for DlgContainer condition validation
        private Vector2 firstHitPos;
        private float validationTolerance = 20f;

        // Start is called before the first frame update
        void Start()
        {
            // Until Start runs, the phase keeps its default Inactive, so OnApproachingNPC ignores
            // touches.
            myWorkPhase = WorkPhase.Idle;
        }

        // Update is called once per frame
        void Update()
        {
            ProcessmyWorkPhase();
        }

        private void ProcessmyWorkPhase()
        {
            if (myWorkPhase == WorkPhase.ValidatingInteraction)
            {
                // Only the first touch is considered, and only on the frame it ends; a drag
                // farther than the tolerance ends validation without raising the tap event.
                if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    if ((Input.GetTouch(0).position - firstHitPos).magnitude < validationTolerance)
                    {
                        onTappingMyselfHandler?.Invoke(this, EventArgs.Empty);
                    }

                    myWorkPhase = WorkPhase.Idle;
                    firstHitPos = Vector3.zero;
                }
            }
        }

        public void CheckIfIamAlreadyHandledByAnyExtraConditions()
        {
            // The flag is reset and then the event is raised, so subscribers such as ad events can
            // set it again through SetToSkipRegularScheduleForTheCurrentSubscene before the caller
            // reads it.
            IsSkippedForRegularSchedule = false;
            onExtraConditionsBeingCheckedHandler?.Invoke(this, EventArgs.Empty);
        }

        public void SetToSkipRegularScheduleForTheCurrentSubscene()
        {
            if (!IsSkippedForRegularSchedule)
            {
                IsSkippedForRegularSchedule = true;
            }
        }

        // "anim_id" is integer representation of the enum "SpineAnimIdNPCBase"
        public void AssignAnimationAndPosition(int anim_id, Vector3 nominal_spot_pos, bool need_negtive_sign, float anim_bias_z, int anim_sorting_order)
        {
            // The position is set before the animation and sorting are applied.
            transform.position = nominal_spot_pos;
            myAnimCtrl.SetNpcAnim(anim_id, need_negtive_sign);
            myAnimCtrl.SetSortingOrderAndBiasZ(anim_bias_z, anim_sorting_order);
        }

        public void OnApproachingNPC(Vector2 p)
        {
            if (myWorkPhase == WorkPhase.Idle)
            {
                myWorkPhase = WorkPhase.ValidatingInteraction;
                firstHitPos = p;
            }
        }
    }

}
