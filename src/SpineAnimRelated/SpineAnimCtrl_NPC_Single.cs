/*
 * Single-layer counterpart of the multi-piece NPC controller. Each SpineNpcAnimPiece pairs a
 * global animation id with one SpineAnimCtrl_List, a local animation id and a template collider.
 * Awake hides all pieces and records each template's offset and size, scaled by the template's own
 * transform, then disables the template. SetNpcAnim hides all pieces, mirrors the whole controller
 * through its x scale, activates the matching piece and reshapes the controller's single collider.
 * A piece with a null animCtrl is skipped during setup and logs an error if chosen.
 */
using UnityEngine;

namespace SpineAnimRelated
{
    [System.Serializable]
    public class SpineNpcAnimPiece
    {
        public int globalAnimId;
        public SpineAnimCtrl_List animCtrl;
        public int localAnimId;

        public BoxCollider2D localBoxCollider;

        Vector2 colliderOffset;
        Vector2 colliderSize;

        public string Description;

        bool hasBeenInitialized;

        public void DisableMyAnimCtrl()
        {
            if (animCtrl == null)
            {
                return;
            }

            if (animCtrl.gameObject.activeSelf)
            {
                animCtrl.gameObject.SetActive(false);
            }
        }

        public void InitCollider()
        {
            if (animCtrl == null)
            {
                return;
            }

            if (hasBeenInitialized)
            {
                return;
            }

            // Unlike the multi-layer piece, this uses the template's own scale and position rather
            // than its parent's.
            Vector3 globalScale = localBoxCollider.transform.localScale; // caution
            float absGlobalScaleX = Mathf.Abs(globalScale.x);
            float absGlobalScaleY = Mathf.Abs(globalScale.y);

            Vector2 globalOffset = localBoxCollider.transform.localPosition;

            // Example: offset (1,1), scale (2,-1) and position (0,3) give (2,1)+(0,3)=(2,4); size
            // (1,2) becomes (2,2).
            colliderOffset = localBoxCollider.offset;
            colliderOffset.x *= absGlobalScaleX;
            colliderOffset.y *= absGlobalScaleY;

            colliderOffset += globalOffset;

            colliderSize = localBoxCollider.size;
            colliderSize.x *= absGlobalScaleX;
            colliderSize.y *= absGlobalScaleY;

            localBoxCollider.enabled = false;

            hasBeenInitialized = true;
        }

        public void EnableMyAnim(BoxCollider2D collider, bool need_negtive_sign)
        {
            if (animCtrl == null)
            {
                Debug.LogError("calling dummy anim");
                return;
            }

            animCtrl.gameObject.SetActive(true);
            // UpdateCurAnimId restarts the layer from time 0 even when the same id is already
            // playing.
            animCtrl.UpdateCurAnimId(localAnimId);

            // The layer's local position is added at enable time, so moving the layer object also
            // shifts the shared collider.
            Vector2 localOffset = animCtrl.transform.localPosition;

            collider.size = colliderSize;
            collider.offset = colliderOffset + localOffset;
        }
    }

    public class SpineAnimCtrl_NPC_Single : SpineAnimCtrl_NPC_Base
    {
        [SerializeField]
        BoxCollider2D myCollider;

        [SerializeField]
        SpineNpcAnimPiece[] animPieces;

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

            // Scale is reset to (-1,1,1) or (1,1,1), replacing any other scale on this object.
            Vector3 myScale = Vector3.one;
            myScale.x = need_negtive_sign ? -1.0f : 1.0f;
            transform.localScale = myScale;

            animPiece.EnableMyAnim(myCollider, need_negtive_sign);
        }

        SpineNpcAnimPiece FindAnimPieceByGlobalAnimID(int global_anim_id)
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
