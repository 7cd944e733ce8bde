/*
 * Builds the loading page in code: item and player data managers, a canvas with a progress slider
 * driven by SceneLoadingCtrl, and a LoadingPageManager wired to that loader and to an item detail
 * panel. ItemDetailPanel is a public helper, and the main game calls it for its own item details,
 * so changes there affect both scenes.
 */
using InventoryRelated;
using LoadingPageRelated;
using UIRelated;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host.Scenes
{
    /// <summary>Build index 3: the loading page, previewing one random item for sale while the main game loads.</summary>
    public static class LoadingPageScene
    {
        public static void Build()
        {
            // the XML manager first: its Start loads the names the preview reads in LoadingPageManager.Start
            Add<ItemXMLDataManager>(Obj("ItemXMLDataManager"));
            // The pool manager is given the shared empty-item asset as its itemNoneOption.
            Set(Add<ItemPoolManager>(Obj("ItemPoolManager")), "itemNoneOption", GameAssets.ItemNone);
            Add<PlayerDataManager>(Obj("PlayerDataManager"));

            var canvas = UI("Canvas");
            // SceneLoadingCtrl owns the slider and moves it itself.
            var loading = Add<SceneLoadingCtrl>(Obj("SceneLoadingCtrl"));
            var slider = Add<Slider>(UI("LoadingProgress", canvas.transform));
            // Making the slider non-interactable keeps touches from changing the progress it
            // shows.
            slider.interactable = false;
            Set(loading, "myProgressSlider", slider);

            // The manager is made after the loader and the panel's owner objects exist, and it is
            // handed both.
            var manager = Add<LoadingPageManager>(Obj("LoadingPageManager"));
            Set(manager, "myLoadingCtrl", loading);
            Set(manager, "panelItemDetail", ItemDetailPanel(canvas.transform));
        }

        /// <summary>The item detail panel: image, name, description, price and the buy button.</summary>
        public static PanelCtrl_ItemDetails ItemDetailPanel(Transform parent)
        {
            // The panel starts inactive, so nothing shows until its owner opens it.
            var go = UI("PanelItemDetails", parent, active: false);
            var panel = Add<PanelCtrl_ItemDetails>(go);
            var anim = Add<MainPanelAnimCtrl>(go);
            Set(anim, "myAnimCtrl", TitleScene.PanelAnimator(go));
            Set(panel, "myAnimCtrl", anim);
            var table = UI("DetailTable", go.transform);
            Set(panel, "rectTransToRefresh", table.transform);
            Set(panel, "itemImage", Add<Image>(UI("ItemImage", table.transform)));
            Set(panel, "itemName", Label("ItemName", table.transform, ""));
            Set(panel, "itemDescription", Label("ItemDescription", table.transform, ""));
            Set(panel, "priceTxt", Label("ItemPrice", table.transform, ""));
            // The buy button starts hidden as well; its click goes to the panel's
            // OnBuyButtonClicked.
            var buy = Btn("BtnBuy", table.transform, "", panel.OnBuyButtonClicked, active: false);
            Set(panel, "buyButton", buy);
            // The true argument also searches inactive objects; the button was just made inactive,
            // so without it the lookup would return null.
            Set(panel, "buyBtnText", buy.GetComponentInChildren<Text>(true));
            // The messages for the can-buy, free and cannot-buy cases, as the field names give
            // them; the first case has two and the last has one.
            Set(panel, "strCanBuyMsgs", new[] { "买下它", "就要这个" });
            Set(panel, "strForFreeMsg", "免费领取");
            Set(panel, "strCanNotBuyMsgs", new[] { "金币不够" });
            return panel;
        }
    }
}
