/*
 * Fills a set of sale spots with goods objects and records the item ID shown at each spot in a
 * parallel array of event states, with -1 marking an empty or sold-out spot.
 * SetToNormallyRefreshItemsBasedOnSchedule arms refresh checks and runs one at once. After that,
 * each fully masked scene switch runs the check again. A check either spawns a fresh set when
 * GameTimer says the schedule is due, or rebuilds the scene objects once from the saved states.
 * Clicking the shared buy button charges the player, adds the item to the inventory, removes its
 * object and marks its spot sold out.
 */
using System;
using System.Collections.Generic;
using SpineAnimRelated;
using UIRelated;
using UnityEngine;
using UnityEngine.UI;

namespace InventoryRelated
{
  /////////////////////////////////////////////////////////////////////////////////
  // This script should be attached onto a gameobject in a scene that wants to
  // have the interactive-buying game mode. This type of gameobjects can be:
  //  1. a semi-permenant gameobject that has a door for a shop
  //  2. a temp gameobject that requires player's attention when appears at specific day
  //  3. a dynamic-spawn gameobject that will move from one scene to another.
  // This script will do the job to refresh goods on sale. 
  /////////////////////////////////////////////////////////////////////////////////
  public class RetailerCtrl : MonoBehaviour
  {
    /// <summary>
    /// Holds the goods objects currently instantiated. Spawn and recovery clear and refill it, and
    /// a purchase removes one entry.
    /// </summary>
    public List<GoodsForSaleAtScene> GoodsAtSceneList { get; private set; } = new List<GoodsForSaleAtScene>();

    [SerializeField]
    private GoodsForSaleAtScene sampleGoodsAtScene = null;
    [SerializeField]
    private RetailerGoodsSpot[] goodsSpots = null;

    [SerializeField]
    private int[] timeToRefreshItems = new int[0];
    [SerializeField]
    private RetailerType myRetailerType = RetailerType.BeachRetailer;
    /// <summary>
    /// Set in Awake from myRetailerType. Only BeachRetailer is mapped, so any other type leaves the
    /// default of 0.
    /// </summary>
    private int timeActionType;

    /// <summary>
    /// Indexed in parallel with goodsSpots. Each EventState holds the item ID spawned at that spot,
    /// or -1.
    /// </summary>
    [SerializeField]
    private GameEventRelated.GameSingleEventV3[] myItemsState = null;

    [SerializeField]
    private OnPurchaseUIAnimCtrl purchaseAnimCtrl = null;

    [SerializeField]
    private SpineAnimCtrl_Fog sampleNpcFog = null;

    [SerializeField]
    private bool TEST_ForceRefreshEverySwitch = false;
    [SerializeField]
    private Item[] TEST_ItemSpawnAtNextRefresh = null;

    /// <summary>
    /// Stays false until SetToNormallyRefreshItemsBasedOnSchedule is called, and until then
    /// scene-switch notifications are ignored.
    /// </summary>
    private bool needToCheckToRefreshItems = false;
    /// <summary>
    /// Makes RecoverSpawnedItemsIfNecessary rebuild only once per instance. It is also set after a
    /// fresh spawn, so recovery then never overwrites the new goods.
    /// </summary>
    private bool hasRecoveredSpawnedItems = false;



    ///////////////////////////////     Public     ///////////////////////////////
    private void Start()
    {
      if (MainUIManager.Instance.myItemDetailPanel != null)
      {
        MainUIManager.Instance.myItemDetailPanel.onBuyButtonClickedHandler += OnBuyButtonClicked;
      }
      if (SceneSwitchSensor.Instance != null)
      {
        SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler += OnSceneSwitchFullyMasked;
      }
      SanityCheckOnStart();
    }

    private void Awake()
    {
      switch(myRetailerType)
      {
        case RetailerType.BeachRetailer: timeActionType = TimeActionIdx.LastBeachRetailerRefreshTime; break;
      }
    }

    private void OnDestroy()
    {
      if (MainUIManager.Instance.myItemDetailPanel != null)
      {
        MainUIManager.Instance.myItemDetailPanel.onBuyButtonClickedHandler -= OnBuyButtonClicked;
      }
      if (SceneSwitchSensor.Instance != null)
      {
        SceneSwitchSensor.Instance.onSceneSwitchFullyMaskedHandler -= OnSceneSwitchFullyMasked;
      }
    }
    ///////////////////////////////    End of Public     ///////////////////////////////



    //////////////////////////////     Private / Protected     //////////////////////////////
    private void SanityCheckOnStart()
    {
      // Both checks only log; execution continues, and the loops below index both arrays by spot.
      if (myItemsState.Length <= 0)
      {
        UnityEngine.Debug.LogError("Fogot to assign good state event in " + this.name);
      }
      if (myItemsState.Length != goodsSpots.Length)
      {
        UnityEngine.Debug.LogError("item event-state count not equal to trans-item-pos count");
      }
    }

    // Overloading in latest gameplay, where we want a specified item spawns.
    public void SpawnItemsInScene(Item[] specified_items = null)
    {
      // A random set is drawn even when specified items are given. If drawing fails, the method
      // returns before any existing goods are cleared or any state is touched.
      List<Item> products_to_spawn = ObtainRandomedThreeProductsThatMeetTypeRequirements();
      if (products_to_spawn == null)
      {
        return;
      }
      // Now we actually spawn the items. First we destroy all retained goods in the scene, if any.
      ClearAllExistingItemObjs();
      if (specified_items == null && TEST_ForceRefreshEverySwitch && TEST_ItemSpawnAtNextRefresh != null)
      {
        specified_items = TEST_ItemSpawnAtNextRefresh;
      }
      int specified_count = specified_items == null ? 0 : specified_items.Length;
      for (int i = 0; i < goodsSpots.Length; i++)
      {
        // Specified items take the first spots and random ones fill the rest. For example, with 3
        // spots and one specified item, spot 0 gets specified_items[0], while spots 1 and 2 get
        // products_to_spawn[1] and [2]. Specified items beyond the spot count are ignored.
        Item item_to_spawn = (i <= specified_count - 1) ? specified_items[i] : products_to_spawn[i];
        bool is_spawned = SpawnOneItem(item_to_spawn, i);
        // A failed spawn is saved as -1 and shows the sold-out tag, the same as a purchased spot.
        int send_in_item_id = is_spawned ? item_to_spawn.ItemID : -1;
        goodsSpots[i].soldOutTags.SetActive(!is_spawned);
        myItemsState[i].SetThisEventStatus(send_in_item_id);
      }
      // Stores the refresh time for this retailer's action type so that later schedule checks
      // measure from this spawn.
      GameTimer.Instance.UpdateLastActionTimeAndSaveIt(timeActionType);
      hasRecoveredSpawnedItems = true;
    }

    private List<Item> ObtainRandomedThreeProductsThatMeetTypeRequirements()
    {
      List<Item> products_to_spawn = new List<Item>();
      for (int i = 0; i < goodsSpots.Length; i++)
      {
        ItemTypeTag[] or_reqs = goodsSpots[i].OrRequirements;
        Item temp_item = null;
        bool need_new_item = true;
        // Draws again until the item is not already chosen for an earlier spot, so every spot gets
        // a distinct item. A null result is never in the list, so it ends the loop and then aborts
        // the whole selection below.
        while(need_new_item)
        {
          temp_item = ItemPoolManager.Instance.GenerateOneRandomRetailerProduct(or_reqs, true);
          need_new_item = products_to_spawn.Contains(temp_item);
        }
        if (temp_item == null)
        {
          Debug.LogError("temp_item is null");
          return null;
        }
        products_to_spawn.Add(temp_item);
      }
      return products_to_spawn;
    }

    public void SetToNormallyRefreshItemsBasedOnSchedule()
    {
      needToCheckToRefreshItems = true;
      DetermineToRefreshItems();
    }

    private void OnSceneSwitchFullyMasked(object sender, EventArgs e)
    {
      // The handler is subscribed from Start but does nothing until scheduled refreshing is armed.
      // Retailers on inactive objects also skip the check.
      if (!needToCheckToRefreshItems)
        return;
      if (!this.gameObject.activeInHierarchy)
        return;
      DetermineToRefreshItems();
    }

    private void DetermineToRefreshItems()
    {
      // The test flag skips the schedule check and respawns on every check.
      if (TEST_ForceRefreshEverySwitch)
      {
        UnityEngine.Debug.Log("debug-mode. spawning new items");
        SpawnItemsInScene();
      }
      else
      {
        bool is_need_refresh = CheckIfNeededToRefresh();
        UnityEngine.Debug.Log("check needed to refresh goods: " + is_need_refresh);
        if (is_need_refresh)
        {
          SpawnItemsInScene();
        }
        else
        {
          // When no refresh is due, the goods saved in the event states are rebuilt, but only on
          // the first such call.
          RecoverSpawnedItemsIfNecessary();
        }
      }
    }

    private void RecoverSpawnedItemsIfNecessary()
    {
      if (hasRecoveredSpawnedItems)
        return;
      ClearAllExistingItemObjs();
      for(int i = 0; i < goodsSpots.Length; i ++)
      {
        // The event state stores the item ID directly, and -1 means the spot stays empty.
        int item_id = myItemsState[i].EventState;
        if (item_id == -1)
        {
          goodsSpots[i].soldOutTags.SetActive(true);
        }
        else
        {
          goodsSpots[i].soldOutTags.SetActive(false);
          Item item_inferred = ItemPoolManager.Instance.GetOneItemByID(item_id);
          bool is_spawned = SpawnOneItem(item_inferred, i);
          if (!is_spawned)
          {
            // An ID that can no longer be spawned is cleared to -1, so later recoveries leave this
            // spot empty.
            myItemsState[i].SetThisEventStatus(-1);
          }
        }
      }
      UnityEngine.Debug.Log("retailer goods recover completed. goods-count:" + GoodsAtSceneList.Count.ToString());
      hasRecoveredSpawnedItems = true;
    }

    private bool CheckIfNeededToRefresh()
    {
      // Passes the action index and the configured refresh times to GameTimer, which decides
      // whether a refresh is due.
      return GameTimer.Instance.CheckIfNeedToRefresh(timeActionType, timeToRefreshItems);
    }

    private void ClearAllExistingItemObjs()
    {
      // Walks backwards so that RemoveAt never shifts entries that have not yet been visited.
      for (int i = GoodsAtSceneList.Count - 1; i >= 0; i--)
      {
        GoodsForSaleAtScene temp_item = GoodsAtSceneList[i];
        GoodsAtSceneList.RemoveAt(i);
        Destroy(temp_item.gameObject);
      }
      GoodsAtSceneList.Clear();
    }

    private bool SpawnOneItem(Item item, int pos_idx)
    {
      // The copy is parented to the retailer. If Initialize fails, the copy is destroyed, so
      // GoodsAtSceneList only ever holds initialized goods.
      GoodsForSaleAtScene goods = Instantiate(sampleGoodsAtScene, this.transform);
      const int goods_sorting_order = 120;
      bool is_spawned = goods.Initialize(item, goodsSpots[pos_idx].SpotPos, goods_sorting_order);
      if (!is_spawned)
      {
        Debug.LogError("cannot spawn " + item.name + " at spot (" + pos_idx.ToString() + "). leaving this spot empty.");
        Destroy(goods.gameObject);
        return false;
      }
      GoodsAtSceneList.Add(goods);
      return true;
    }

    private void OnBuyButtonClicked(object sender, EventArgs e)
    {
      // Every retailer subscribes to the one shared detail panel. Inactive retailers return here
      // so that only the retailer in the active scene handles a purchase.
      if (!this.gameObject.activeInHierarchy)
        return;
      int cur_activate_subscene_id = MainManager.Instance.CurActiveSubsceneId;
      UnityEngine.Debug.Log("Retailer in scene-" + cur_activate_subscene_id.ToString() + " receives a buy request via buy button.");
      Item selected_item = MainUIManager.Instance.myItemDetailPanel.itemInDisplay;
      bool is_buy_success = PlayerDataManager.Instance.RequestPayment(selected_item.BuyPrice);
      if (is_buy_success)
      {
        PlayerDataManager.Instance.AddOneItemToInventory(selected_item);
        // Finds the scene object by ItemID, taking the first match when several share that ID.
        GoodsForSaleAtScene product_in_scene = GoodsAtSceneList.Find(x => x.LinkedItem.ItemID == selected_item.ItemID);
        purchaseAnimCtrl.StartPurchaseUIAnim(selected_item);
        // Clears the spot's saved state before the object is destroyed. The returned spot index
        // drives the fog effect and the sold-out tag.
        int pos_idx = UpdateItemEventStateWhenPurchased(product_in_scene);
        GoodsAtSceneList.Remove(product_in_scene);
        Destroy(product_in_scene.gameObject);
        // -1 means no spot state matched the item. The goods object is still removed, but no
        // effect plays and no tag is shown.
        if (pos_idx != -1)
        {
          SpineAnimCtrl_Fog objAddedFogNpc = Instantiate(sampleNpcFog, this.transform);
          objAddedFogNpc.transform.position = goodsSpots[pos_idx].SpotPos;
          SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.FogPoof, 1);
          goodsSpots[pos_idx].soldOutTags.SetActive(true);
        }
        UnityEngine.Debug.Log("Payment completed. Retailer current num of items: " + GoodsAtSceneList.Count.ToString());
      }
      else
      {
        UnityEngine.Debug.Log("Payment incomplete. unknown issue.");
      }
    }

    private int UpdateItemEventStateWhenPurchased(GoodsForSaleAtScene purchased_item)
    {
      // Matches the first spot whose saved ID equals the purchased item's ID and resets it to -1.
      for (int i = 0; i < myItemsState.Length; i++)
      {
        if (myItemsState[i].EventState == purchased_item.LinkedItem.ItemID)
        {
          myItemsState[i].SetThisEventStatus(-1);
          return i;
        }
      }
      Debug.LogError("cannot find item " + purchased_item.LinkedItem.name + " in any of the seller-spot");
      return -1;
    }



    /// <summary>
    /// Serializable so that spots can be set up in the inspector. OrRequirements feeds the random
    /// item generator for that spot.
    /// </summary>
    [Serializable]
    public class RetailerGoodsSpot
    {
      public ItemTypeTag[] OrRequirements;  // items with any of these tags can be put at this spot
      public Transform transSpotPos;
      public GameObject soldOutTags;

      /// <summary>
      /// Reads the transform's position each time it is called, so a spot that moves is followed.
      /// </summary>
      public Vector3 SpotPos { get => transSpotPos.position; }
    }
    ///////////////////////////////    End of Private / Protected     ///////////////////////////////
  }
}
