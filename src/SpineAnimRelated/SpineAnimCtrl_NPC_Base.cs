/*
 * Base for NPC animation controllers: caches the object's SortingGroup in Awake and lets callers
 * place the NPC by setting its world z and sorting order. Subclasses override SetNpcAnim, which
 * does nothing here.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace SpineAnimRelated
{
    public class SpineAnimCtrl_NPC_Base : MonoBehaviour
    {
        protected SortingGroup mySortingGroup;

        public virtual void SetNpcAnim(int global_anim_id, bool need_negtive_sign) { }

        protected virtual void Awake()
        {
            mySortingGroup = transform.GetComponent<SortingGroup>();
        }

        public virtual void SetSortingOrderAndBiasZ(float anim_bias_z, int anim_sorting_order)
        {
            Vector3 curPos = transform.position;
            curPos.z = anim_bias_z;
            transform.position = curPos;

            mySortingGroup.sortingOrder = anim_sorting_order;
        }
    }
}
