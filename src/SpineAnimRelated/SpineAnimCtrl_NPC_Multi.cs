/*
 * Lets an NPC show one of several multi-layer Spine poses, each a SpineMultiNpcAnimPiece keyed by
 * a global animation id. On Awake the controller hides every piece. Each piece then records its
 * template colliders' sizes and offsets, scaled and moved into the parent's space, and disables
 * those templates. SetNpcAnim hides all pieces, finds the one with the matching id, and activates
 * its layers with their local animation ids and facing. It then copies the recorded box shapes and
 * bubble anchor positions onto the controller's shared colliders and anchors, matched by index.
 */
using UnityEngine;

namespace SpineAnimRelated
{
    [System.Serializable]
    public class SpineMultiNpcAnimPiece
    {
        public int globalAnimId;
        public Transform transParent;
        public SpineAnimCtrl_List[] animCtrls;

        /// <summary>
        /// Local animation id for each layer, indexed like animCtrls and at least as long.
        /// </summary>
        public int[] localAnimIds;

        public BoxCollider2D[] localBoxColliders;
        public Transform[] localBubblePosList;

        /// <summary>
        /// Filled once by InitCollider, with one entry per localBoxColliders element, and copied to
        /// the shared colliders on each enable.
        /// </summary>
        Vector2[] colliderOffsets;
        Vector2[] colliderSizes;

        public string Description;

        bool hasBeenInitialized;

        public void DisableMyAnimCtrl()
        {
            SetEnableMyAnimCtrl(false);
        }

        void SetEnableMyAnimCtrl(bool value)
        {
            foreach(var animCtrl in animCtrls)
            {
                if (animCtrl.gameObject.activeSelf != value)
                {
                    animCtrl.gameObject.SetActive(value);
                }
            }

            if (transParent.gameObject.activeSelf != value)
            {
                transParent.gameObject.SetActive(value);
            }
        }


        public void InitCollider()
        {
            if (hasBeenInitialized)
            {
                return;
            }

            int arrayLen = localBoxColliders.Length;

            colliderOffsets = new Vector2[arrayLen];
            colliderSizes = new Vector2[arrayLen];

            for (int i = 0; i < arrayLen; ++i)
            {
                var pieceCollider = localBoxColliders[i];

                // Only the scale and position of each collider's direct parent are applied, not
                // those of further ancestors.
                Vector3 globalScale = pieceCollider.transform.parent.localScale; // caution
                float absGlobalScaleX = Mathf.Abs(globalScale.x);
                float absGlobalScaleY = Mathf.Abs(globalScale.y);

                Vector2 globalOffset = pieceCollider.transform.parent.localPosition;

                Vector2 localOffset = pieceCollider.transform.localPosition;

                // Example: offset (1,0) plus local position (0,2), with parent scale (-2,3) and
                // parent position (5,5), gives (2,6)+(5,5)=(7,11). Using the absolute scale keeps
                // a mirrored parent from flipping the box.
                colliderOffsets[i] = pieceCollider.offset + localOffset;
                colliderOffsets[i].x *= absGlobalScaleX;
                colliderOffsets[i].y *= absGlobalScaleY;

                colliderOffsets[i] += globalOffset;

                colliderSizes[i] = pieceCollider.size;
                colliderSizes[i].x *= absGlobalScaleX;
                colliderSizes[i].y *= absGlobalScaleY;

                // The template is turned off so that only the controller's shared colliders remain
                // active.
                pieceCollider.enabled = false;
            }

            hasBeenInitialized = true;
        }

        public void EnableMyAnim(BoxCollider2D[] colliders, Transform[] bubble_pos_list, bool need_negtive_sign)
        {
            SetEnableMyAnimCtrl(true);

            // configure multiple layers
            for (int i = 0; i < animCtrls.Length; ++i)
            {
                // change local anim
                int localAnimId = localAnimIds[i];
                animCtrls[i].UpdateCurAnimId(localAnimId);

                // Facing is set by the sign of each layer's x scale while its size is kept; for
                // example, 0.8 becomes -0.8 when flipped.
                float changeScaleX = need_negtive_sign ? -1.0f : 1.0f;
                Vector3 curScale = animCtrls[i].transform.localScale;
                curScale.x = changeScaleX * Mathf.Abs(curScale.x);
                animCtrls[i].transform.localScale = curScale;
            }

            UpdateCollider(colliders);
            UpdateBubblePos(bubble_pos_list);
        }

        void UpdateBubblePos(Transform[] bubble_pos_list)
        {
            if (localBubblePosList == null)
            {
                return;
            }

            // bubble_pos_list needs at least as many entries as localBubblePosList; positions are
            // copied in world space.
            for(int i=0;i < localBubblePosList.Length; ++i)
            {
                bubble_pos_list[i].position = localBubblePosList[i].position;
            }
        }

        void UpdateCollider(BoxCollider2D[] colliders)
        {
            // colliders must be at least as long as this piece's recorded arrays; any extra shared
            // colliders keep their last shape.
            for(int i=0;i < colliderSizes.Length; ++i)
            {
                colliders[i].size = colliderSizes[i];
                colliders[i].offset = colliderOffsets[i];
            }
        }
    }

    public class SpineAnimCtrl_NPC_Multi : SpineAnimCtrl_NPC_Base
    {
        [SerializeField]
        BoxCollider2D[] myColliders;
        [SerializeField]
        Transform[] myBubblePosList;

        [SerializeField]
        SpineMultiNpcAnimPiece[] animPieces;

        protected override void Awake()
        {
            DisableAllAnim();
            InitBoxColliderInEachPiece();

            base.Awake();
        }

        void DisableAllAnim()
        {
            foreach (var animPiece in animPieces)
            {
                animPiece.DisableMyAnimCtrl();
            }
        }

        void InitBoxColliderInEachPiece()
        {
            foreach (var animPiece in animPieces)
            {
                animPiece.InitCollider();
            }
        }

        // used in other classes
        public override void SetNpcAnim(int global_anim_id, bool need_negtive_sign)
        {
            // disable the current active anim
            DisableAllAnim();

            var animPiece = FindAnimPieceByGlobalAnimID(global_anim_id);
            // The id must match a configured piece, because the lookup returns null otherwise.
            animPiece.EnableMyAnim(myColliders, myBubblePosList, need_negtive_sign);
        }

        SpineMultiNpcAnimPiece FindAnimPieceByGlobalAnimID(int global_anim_id)
        {
            foreach (var animPiece in animPieces)
            {
                // If ids repeat, the first matching piece is used.
                if (animPiece.globalAnimId == global_anim_id)
                {
                    return animPiece;
                }
            }

            Debug.LogError("cannot find global anim id (" + global_anim_id + ") in " + name);
            return null;
        }
    }
}
