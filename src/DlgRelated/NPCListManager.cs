/*
 * Holds the scene's NPC controllers and controls their visibility and placement by NPC ID. As a
 * singleton it hides every listed NPC on Awake. Within this class an NPC is shown again only
 * through ActivateNpcOnlyVisually, which both assign methods call before handing the animation and
 * position to the controller. HideNpc reverses this, also drops the NPC from the global active
 * list, and can leave a fog effect behind.
 */
using System.Collections.Generic;
using UnityEngine;
using SpineAnimRelated;
using InventoryRelated;

namespace DlgRelated
{
    public class NPCListManager : MonoBehaviour
    {
        public NPCDlgCtrlV4[] myNpcCtrls;
        [SerializeField] SpineAnimCtrl_Fog sampleNpcFog;
        [SerializeField] Transform transFogHolder;
        #region Singleton
        public static NPCListManager Instance { get; private set; }
        /// <summary>
        /// The first instance becomes Instance; a later one destroys its own GameObject.
        /// </summary>
        private void Awake()
        {
            if(Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(this.gameObject);
            }
            DisableAllNPCsVisually();
        }
        #endregion
#region Visual show/hide
        public void DisableAllNPCsVisually()
        {
            foreach (var _eachNpc in myNpcCtrls)
            {
                _eachNpc.gameObject.SetActive(false);
            }
        }
#endregion
        public void AssignAnimationAndPosToSpecifiedNPC(int npc_id, int anim_id, Vector3 npc_xy_pos, bool is_negative_sign,
                                                        float bias_z = 0f, int sorting_order = 600)
        {
            var _Npc = FindNpcById(npc_id);
            if (_Npc == null)
            {
                return;
            }
            // An animation ID of -1 means no animation, so the NPC is left in its current
            // visibility state.
            if (anim_id == -1)
            {
                return;
            }
            ActivateNpcOnlyVisually(npc_id);
            _Npc.AssignAnimationAndPosition(anim_id, npc_xy_pos, is_negative_sign, bias_z, sorting_order);
        }
        // ** alt-ver: give a npc-state-card to me instead, which contains all necessary info
        public void AssignAnimationToSpecifiedNpcBasedOnStateCard(NpcStateCardV2 state_card)
        {
            int _NpcId = state_card.NpcId;
            var _Npc = FindNpcById(_NpcId);
            if (_Npc == null)
            {
                return;
            }
            // Activation happens before the twin check, so a twin NPC is made visible but gets no
            // animation or position from this call.
            ActivateNpcOnlyVisually(_NpcId);
            // 2022.12.15 update: hiding tri-colored char for Pai if he is twin with Kiwi
            if (state_card.IsTwinNpc)
            {
                return;
            }
            var _AnimId = state_card.GlobalAnimId;
            int _SortingOrder = state_card.AnimSortingOrder;
            bool _NeedNegative = state_card.isNegativeSign;
            // The adjusted position's z is split off as the depth bias: for (3, 2, 0.5) the
            // controller gets position (3, 2, 0) and bias 0.5.
            var _XYpos = state_card.GetMyAdjustedPos();
            // pass z-pos separately
            var _OnlyXYpos = _XYpos;
            _OnlyXYpos.z = 0f;
            float _BiasZ = _XYpos.z;
            _Npc.AssignAnimationAndPosition(_AnimId, _OnlyXYpos, _NeedNegative, _BiasZ, _SortingOrder);
        }
        // ** 2021.11.8 comment: 把npc消失后留下一个雾气的动画特效，测试是否能作为普通动画
        public void HideNpc(int npc_id, bool disappear_with_fog = false)
        {
            var _Npc = FindNpcById(npc_id);
            if (_Npc == null)
            {
                return;
            }
            _Npc.gameObject.SetActive(false);
            NpcGlobalManagerV2.Instance.RemoveOneNpcFromActiveList(npc_id);
            if (disappear_with_fog)
            {
                // The fog copy is parented under transFogHolder but placed at the hidden NPC's
                // world position, and a sound effect plays with it.
                var _Fog = Instantiate(sampleNpcFog, transFogHolder);
                _Fog.transform.position = _Npc.transform.position;
                SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.FogPoof);
            }
        }
        public void ActivateNpcOnlyVisually(int npc_id)
        {
            var _Npc = FindNpcById(npc_id);
            if (_Npc == null)
            {
                return;
            }
            _Npc.gameObject.SetActive(true);
            // 2021.10.8 comment: this section simply set active
        }
#region Misc
        /// <summary>
        /// Returns a new list, in input order, holding only NPCs not flagged as skipped; the input
        /// list is not changed.
        /// </summary>
        public List<int> RemoveSkippedNpcFromList(List<int> npc_list_origin)
        {
            var _ResList = new List<int>();
            foreach (int _EachNpc in npc_list_origin)
            {
                NPCDlgCtrlV4 _TargetNpc = FindNpcById(_EachNpc);
                // Called first so that IsSkippedForRegularSchedule reflects the current extra
                // conditions before it is read.
                _TargetNpc.CheckIfIamAlreadyHandledByAnyExtraConditions();
                if (_TargetNpc.IsSkippedForRegularSchedule == false)
                {
                    _ResList.Add(_EachNpc);
                }
            }
            return _ResList;
        }
#endregion
        /// <summary>
        /// Linear search returning the first controller with a matching ID; an unknown ID logs an
        /// error and returns null.
        /// </summary>
        public NPCDlgCtrlV4 FindNpcById(int npc_id)
        {
            foreach (var _EachNpc in myNpcCtrls)
            {
                if (_EachNpc.NpcId == npc_id)
                {
                    return _EachNpc;
                }
            }
            Debug.LogError("cannot find NPC (" + npc_id + ") in list " + this.name);
            return null;
        }
    }
}
