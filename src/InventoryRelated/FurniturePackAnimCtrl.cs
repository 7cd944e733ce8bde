/*
 * Spawns a packed-box animation at the position of each furniture item bought. All spawned boxes
 * are cleared when a scene switch is fully masked. The box list is created in Start, so purchases
 * must arrive after Start.
 */
using System.Collections.Generic;
using TouchRelated;
using UnityEngine;

namespace InventoryRelated
{
    public class FurniturePackAnimCtrl : MonoBehaviour
    {
        [SerializeField] private Transform samplePackSpineAnim;
        private List<Transform> packedBoxes;

        private void Start()
        {
            if(SceneSwitchSensor.Instance != null)
            {
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler += OnSceneSwitchFullyMasked;
            }

            packedBoxes = new List<Transform>();
            packedBoxes.Clear();
        }

        private void OnDestroy()
        {
            if (SceneSwitchSensor.Instance != null)
            {
                SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler -= OnSceneSwitchFullyMasked;
            }
        }

        private void OnSceneSwitchFullyMasked(object sender, System.EventArgs e)
        {
            if(packedBoxes.Count == 0)
            {
                return;
            }
            foreach(Transform t in packedBoxes)
            {
                // Each box's GameObject is destroyed and the list is then emptied, so the next
                // switch does not touch destroyed objects.
                Destroy(t.gameObject);
            }
            packedBoxes.Clear();
        }



        public void OnOneItemPurchased(ItemInScene purchased_item)
        {
            // Purchases that are not furniture get no box.
            if(purchased_item.MyItem.IsFurniture == false) { return; }

            Transform refPackAt = Instantiate(samplePackSpineAnim, transform);
            refPackAt.transform.position = purchased_item.transform.position;

            packedBoxes.Add(refPackAt);


        }
    }
}
