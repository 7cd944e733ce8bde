/*
 * Holds the player's coins and inventory as a scene singleton and passes changes on to sound,
 * animation and other managers. Coin changes go through AddCoin, which logs, plays a sound and
 * raises onPlayerCoinChangeHandler. RequestPayment spends only when enough coins are held. Item
 * additions update the InventoryCtrl created in Awake, then notify furniture listeners and the
 * blog activation manager.
 */
using System;
using System.Collections.Generic;
using CoinRelated;
using InventoryRelated;
using UnityEngine;

public class PlayerDataManager : MonoBehaviour
{
    public static PlayerDataManager Instance { get; private set; }
    private int _coinValue;


    #region Unity Messages

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        // The inventory is created in Awake so it exists before Start asks GameManagerBtwScenes to
        // load player data.
        InitAtAwake();
    }

    private void InitAtAwake()
    {
        MyInventory = new InventoryCtrl();
    }

    private void Start()
    {
        GameManagerBtwScenes.Instance.LoadPlayerData();
    }

    #endregion

    public int playerCoin
    {
        get => _coinValue;
        private set => _coinValue = value;
    }

    public InventoryCtrl MyInventory { get; private set; }

    [SerializeField] private CoinSceneAnimCtrl sampleCoinSceneAnimCtrl;
    [SerializeField] private Transform coinAnimHolder;

    public EventHandler onPlayerCoinChangeHandler;
    public EventHandler onFurniturePurchasedHandler;

    /// <summary>
    /// Sets the value directly, with no sound, log or change event.
    /// </summary>
    public void LoadPlayerCoin(int coin_to_be_loaded)
    {
        playerCoin = coin_to_be_loaded;
    }

    #region Payment Related

    public bool RequestPayment(int item_price)
    {
        // A price equal to the balance is accepted. With 100 coins, a price of 100 returns true
        // and leaves 0, while a price of 101 returns false and changes nothing.
        if (playerCoin < item_price)
        {
            return false;
        }

        // A successful payment plays the coin-change sound inside AddCoin and then the buy sound.
        AddCoin(-1 * item_price);
        SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.BuyItem);
        return true;
    }

    public void AddCoin(int delta_value)
    {
        int cache_pre_val = playerCoin;
        playerCoin += delta_value;

        Debug.Log("coin changed from " + cache_pre_val + " to " + playerCoin);

        SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.CoinNumChanging);

        onPlayerCoinChangeHandler?.Invoke(this, EventArgs.Empty);
    }

    public void AddCoin(int delta_value, Vector3 anim_spawn_pos)
    {
        AddCoin(delta_value);

        // The coin total is updated first. Then a copy of the sample popup is spawned under
        // coinAnimHolder at the given world position, showing delta_value.
        GenerateCoinAddAnim(delta_value, anim_spawn_pos);
    }

    private void GenerateCoinAddAnim(int amount_of_coins, Vector3 anim_spawn_pos)
    {
        var obj = Instantiate(sampleCoinSceneAnimCtrl, coinAnimHolder);
        obj.transform.position = anim_spawn_pos;

        obj.SetCoinNum(amount_of_coins);
    }


    #endregion

    #region Inventory Related

    public void AddOneItemToInventory(Item item)
    {
        MyInventory.AddOneItem(item);

        /*I need to notify graphic mgr*/
        if (item.IsFurniture)
        {
            // This event is raised only for furniture, while the blog manager below hears about
            // every item.
            onFurniturePurchasedHandler?.Invoke(this, EventArgs.Empty);
        }

        BlogRelated.BlogActivationManager.Instance.OnItemAcquired(item.ItemID);
    }

    public void AddOneItemToInventory(int item_id)
    {
        Item item = ItemPoolManager.Instance.GetOneItemByID(item_id);
        AddOneItemToInventory(item);
    }

    public void RemoveOneItemFromInventory(int item_id)
    {
        MyInventory.RemoveOneItem(item_id);

        BlogRelated.BlogActivationManager.Instance.OnItemTypeRemoved(item_id);
    }

    public int GetTheCountsOfCertainItem(int item_id)
    {
        return MyInventory.GetTheCountsOfCertainItem(item_id);
    }

    public List<Item> GetTheListOfAllBedItemInInventoryBag()
    {
        return MyInventory.GetTheListOfAllBedItem();
    }

    #endregion
}
