/*
 * Shows one random retailer product in the item detail panel, without sound, and then starts
 * loading the main game scene through SceneLoadingCtrl.
 */
using UnityEngine;

using InventoryRelated;

namespace LoadingPageRelated
{
    public class LoadingPageManager : MonoBehaviour
    {
        [SerializeField]
        private SceneLoadingCtrl myLoadingCtrl;

        [SerializeField]
        private PanelCtrl_ItemDetails panelItemDetail;

        // Start is called before the first frame update
        void Start()
        {
            Item item = ItemPoolManager.Instance.GenerateOneRandomRetailerProduct(null, false);
            bool useSoundEfx = false;
            panelItemDetail.SmartlySwitchOnOrOffItemDetailPanel(item, useSoundEfx);

            myLoadingCtrl.StartLoadingProcess();
        }
    }
}
