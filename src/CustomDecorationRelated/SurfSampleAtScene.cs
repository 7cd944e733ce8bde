/*
 * Shows an item's sprite as a sample in the scene, with its own sorting, a one-shot bounce trigger
 * and a move that flattens z to 0.
 */
using FastProtoCodes;
using InventoryRelated;
using UnityEngine;

namespace CustomDecorationRelated {
    public class SurfSampleAtScene : MonoBehaviour {
        [SerializeField] SpriteRenderer myRenderer;
        Animator myAnimCtrl;
        public Item LinkedItem { get; private set; }
        void Awake() {
            myAnimCtrl = GetComponent<Animator>();
            if (myAnimCtrl == null) {
                Debug.LogError("cannot find animator in " + this.name);
            }
        }
        /// <summary>
        /// target_item must not be null, since its ItemSprite is read right away.
        /// </summary>
        public void SetMyItem(Item target_item) {
            this.LinkedItem = target_item;
            myRenderer.sprite = LinkedItem.ItemSprite;
        }

        public void SetMySortingOrder(int sorting_order, string sorting_layer_name) {
            this.myRenderer.sortingOrder = sorting_order;
            this.myRenderer.sortingLayerName = sorting_layer_name;
        }
        public void PlayDuangOnce() {
            this.myAnimCtrl.SetTrigger("Duang");
        }
        public void OnlyMoveXYTo(Vector3 world_pos) {
            Vector3 onlyxy_pos = world_pos;
            onlyxy_pos.z = 0;
            this.transform.position = onlyxy_pos;
        }
    } //class
}
