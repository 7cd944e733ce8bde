/*
 * Clickable Spine animation that unpacks one furniture piece. It is frozen at frame 0 in Start,
 * and InitUnpackAnim links the furniture, snaps to the parent's origin and copies the furniture's
 * sorting order. The first click plays the animation and notifies the furniture. After 0.7 seconds
 * it reports completion, destroys itself and plays two sound effects.
 */
using SoundRelated;
using Spine.Unity;
using TouchRelated;
using UnityEngine;

namespace InventoryRelated
{
    public class FurnitureUnpackAnimCtrl : MonoBehaviour,  ClickableInterface, InteractableObjBase
    {
        private bool isInteractable;
        private SkeletonAnimation skeletonAnim;

        [SpineAnimation] public string animName;

        private Spine.TrackEntry animEntry;


        FurnitureAsSwitch myAssociatedFurniture;
        [SerializeField] private MeshRenderer myRenderer; // for changing the sorting order of this obj



        void Awake()
        {
            skeletonAnim = GetComponent<SkeletonAnimation>();
            if (skeletonAnim == null)
            {
                Debug.LogError("skeletonAnim not found in " + name);
            }
        }

        private void Start()
        {
            PauseAtFirstAnimFrame();
        }

        public void InitUnpackAnim(FurnitureAsSwitch associated_furniture)
        {
            isInteractable = true;
            myAssociatedFurniture = associated_furniture;

            transform.localPosition = Vector3.zero;

            myRenderer.sortingOrder = myAssociatedFurniture.SortingGroupOrder;
        }

        private void PauseAtFirstAnimFrame()
        {
            // A time scale of 0 holds the track at its start, so the packed pose shows until a
            // click.
            animEntry = skeletonAnim.state.SetAnimation(0, animName, false);
            skeletonAnim.state.TimeScale = 0;
            animEntry.TrackTime = 0;
        }

        private void OnSpineAnimDone()
        {
            myAssociatedFurniture.OnUnpackAnimDone();
            Destroy(gameObject);

            SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.FogPoof, 1);
            SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.OnUnpackDone, 1);
        }

        private void LaunchAnim()
        {
            animEntry = skeletonAnim.state.SetAnimation(0, animName, false);
            skeletonAnim.state.TimeScale = 1;
            animEntry.TrackTime = 0;

            // Completion comes from a fixed 0.7-second delay, not from the track finishing. A
            // longer animation is cut off when the object is destroyed.
            Invoke("OnSpineAnimDone", 0.7f);
            myAssociatedFurniture.OnUnpackAnimStart();

            SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.Unpacking, 1);
        }

        public void OnClick()
        {
            // The flag is cleared before launching, so repeated clicks start the animation only
            // once.
            if (!isInteractable) { return; }
            isInteractable = false;
            LaunchAnim();
        }
    }
}
