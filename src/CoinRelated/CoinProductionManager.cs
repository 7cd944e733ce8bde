using UnityEngine;
using SoundRelated;
using System;

namespace CoinRelated
{
    /// <summary>
    /// Keeps one coin pack in the scene at a time. The cycle is WaitingForNextCoin, then CoinReady
    /// once the cooldown since the last collection ends, then back to WaitingForNextCoin when the
    /// pack is picked.
    /// </summary>
    public class CoinProductionManager : MonoBehaviour
    {
        /// <summary>
        /// Only WaitingForNextCoin lets the polling in CheckAndSpawnNewCoinObj run. Inactive and
        /// CoinReady both stop it without rescheduling.
        /// </summary>
        enum WorkPhase
        {
            Inactive, 
            WaitingForNextCoin,
            CoinReady
        }
        #region basics
        public static CoinProductionManager Instance { get; private set; }
        public CoinInScene CurCoinObj { get; private set; }
        #endregion

        #region serialized fields
        [SerializeField] CoinInScene sampleCoinObj;
        [SerializeField] Transform transCoinStorage;
        #endregion

        #region private values
        [SerializeField] float CheckIntervalInSec = 10f;
        [SerializeField] int CoolDownTimeInSec = 10;
        [SerializeField] CoinWaitTimeInSceneCtrl myWaitTimeReminderInScene;
        [SerializeField] CoinWaitTimeOnMapCtrl myWaitTimeReminderOnMap;

        public int AmountOfCoinPerPack = 100;

        private WorkPhase myWorkPhase;
        #endregion

        #region MY EVENT
        public EventHandler onCoinPickedHandler;
        #endregion

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                // The first instance stays as Instance; any later copy removes its whole game
                // object.
                Destroy(this.gameObject);
            }
        }
        void Start()
        {
            // every time start is called, means it is a new scene.
            // set this workphase to inactive(even if previous scene work-phase is not inactive).
            // this will prevent unexpected checking-update behavior in last scene.
            if (GameManagerBtwScenes.Instance.CheckIfOpeningTutorialIsDone())
            {
                // Once the tutorial is done, production starts right away. Before that, both
                // reminders stay hidden until the tutorial enables production.
                SetEnableCoinProduction(true);
                return;
            }
            
            this.myWaitTimeReminderInScene.SetEnableCoinWaitngTimeReminderText(false);
            this.myWaitTimeReminderOnMap.SetIsCoinReady(false, false);
        }

        #region method-depot for tutorial use
        /// <summary>
        /// With instantly_ready, a pack spawns at once, ignoring the cooldown, the deco mode and
        /// the current phase. Disabling sets Inactive, so a pending poll returns without scheduling
        /// another.
        /// </summary>
        public void SetEnableCoinProduction(bool is_enable, bool instantly_ready = false)
        {
            if (is_enable)
            {
                // for tutorial
                if (instantly_ready)
                {
                    GenerateOneCoinPack();
                    return;
                }
                // turn workphase to waiting for next coin and then check if the condition to generate is met.
                this.myWorkPhase = WorkPhase.WaitingForNextCoin;
                // The phase must be set first, because the check only proceeds in
                // WaitingForNextCoin.
                CheckAndSpawnNewCoinObj();
            }
            else
            {
                // set workphase to inactive
                this.myWorkPhase = WorkPhase.Inactive;
                // if there is currently a coin object present, destroy it.
                if (this.CurCoinObj != null)
                {
                    Destroy(this.CurCoinObj.gameObject);
                    this.CurCoinObj = null;
                }
            }
        }
        /// <summary>
        /// Polling loop: while waiting, it reschedules itself every CheckIntervalInSec. It ends
        /// without rescheduling on any other phase or in deco mode. Leaving deco mode restarts it
        /// through RespondToDecoModeChange.
        /// </summary>
        void CheckAndSpawnNewCoinObj()
        {
            if (myWorkPhase == WorkPhase.CoinReady)
                return;

            if (myWorkPhase != WorkPhase.WaitingForNextCoin)
                return;

            // No reschedule happens here. RespondToDecoModeChange(false, ...) is what starts
            // polling again.
            if (UIRelated.MainUIManager.Instance.IsDecoModeOn)
                return;

            // if new coin spawned, reset this time of action so that it can start a new cycle of time counting
            // at last.
            if (GameTimer.Instance.CheckIfCoolDownIsFinished(TimeActionIdx.LastCoinCollectionTime, this.CoolDownTimeInSec))
            {
                this.myWaitTimeReminderInScene.SetEnableCoinWaitngTimeReminderText(false);
                this.myWaitTimeReminderOnMap.SetIsCoinReady(true, true);
                GenerateOneCoinPack();
            }
            else
            {
                this.myWaitTimeReminderOnMap.SetIsCoinReady(false, true);
                UpdateWaitTimeReminder();
                // Invoke looks the method up by name, so renaming CheckAndSpawnNewCoinObj silently
                // stops the loop.
                Invoke("CheckAndSpawnNewCoinObj", this.CheckIntervalInSec);
            }
        }

        /// <summary>
        /// coin_pos is used only when deco mode turns off. Destroying a ready pack here does not
        /// touch LastCoinCollectionTime, so the cooldown is still finished and the pack respawns as
        /// soon as deco mode ends.
        /// </summary>
        public void RespondToDecoModeChange(bool is_deco_mode_on, Vector2 coin_pos)
        {
            if (is_deco_mode_on)
            {
                // when deco mode is ON, disable any further coin-production.
                if(myWorkPhase == WorkPhase.CoinReady)
                {
                    this.myWorkPhase = WorkPhase.WaitingForNextCoin;

                    // In CoinReady, CurCoinObj was set by GenerateOneCoinPack.
                    Destroy(this.CurCoinObj.gameObject);
                    this.CurCoinObj = null;
                }
                else if(myWorkPhase == WorkPhase.WaitingForNextCoin)
                {
                    // a waiting reminder text may be created at earlier stage.
                    myWaitTimeReminderInScene.SetEnableCoinWaitngTimeReminderText(false);
                }

            }
            else
            {
                // The position is set before the check, so a pack spawned by the check appears at
                // the new spot.
                SetCoinSpawnPos(coin_pos);
                // when deco mode is OFF, start coin-production-start check.
                CheckAndSpawnNewCoinObj();
            }
        }

        // set target position and immediately update current coin-obj's real pos.
        Vector2 coinSpawnPos;
        public Vector2 CoinSpawnPos
        { get { return this.coinSpawnPos;} }

        /// <summary>
        /// Also moves the in-scene reminder, so it sits where the next pack will appear.
        /// </summary>
        public void SetCoinSpawnPos(Vector2 target_pos)
        {
            coinSpawnPos = target_pos;
            if(this.CurCoinObj != null)
            {
                this.CurCoinObj.transform.position = coinSpawnPos;
            }
            myWaitTimeReminderInScene.SetMyXYPos(coinSpawnPos);
        }
        #endregion

        #region helper methods
        /// <summary>
        /// TimeSpan.Minutes truncates, so the +1 rounds up. For example, 29m50s left shows as 30m.
        /// Days are not shown.
        /// </summary>
        void UpdateWaitTimeReminder()
        {
            System.DateTime start_time = GameTimer.Instance.GetLastActionTime(TimeActionIdx.LastCoinCollectionTime);
            System.TimeSpan coinCooldown = new System.TimeSpan(0, 0, CoolDownTimeInSec);
            System.DateTime current_time = GameTimer.Instance.SystemTimeNow;
            
            System.TimeSpan remaining_time_to_end = coinCooldown - (current_time - start_time);

            myWaitTimeReminderInScene.SetEnableCoinWaitngTimeReminderText(true);
            myWaitTimeReminderInScene.SetRemainingTime(remaining_time_to_end.Hours
                        , remaining_time_to_end.Minutes + 1);

            myWaitTimeReminderOnMap.SetRemainingTime(remaining_time_to_end.Hours
                        , remaining_time_to_end.Minutes + 1);
        }

        /// <summary>
        /// Invoked 2s after a pick. The phase and deco mode are checked again because either may
        /// have changed during the delay.
        /// </summary>
        void EnableWaitTimeReminderInScene()
        {
            if (myWorkPhase == WorkPhase.WaitingForNextCoin && !UIRelated.MainUIManager.Instance.IsDecoModeOn)
                UpdateWaitTimeReminder();
        }

        /// <summary>
        /// Does no phase check; callers decide when a pack may spawn. The click listener added here
        /// is removed in PickOneCoin before the pack is destroyed.
        /// </summary>
        void GenerateOneCoinPack()
        {
            // spawn a piece of coin in the scene further.
            CoinInScene cur_coin_pack = Instantiate(this.sampleCoinObj, this.transCoinStorage);
            cur_coin_pack.onCoinObjClickedHandler += OnCoinObjClicked;

            // spawn coin @ current furniture spawn pos.
            cur_coin_pack.transform.position = coinSpawnPos;

            cur_coin_pack.SetCoinAmount(AmountOfCoinPerPack);

            this.CurCoinObj = cur_coin_pack;

            this.myWorkPhase = WorkPhase.CoinReady;
        }
        #endregion

        #region click action for the coin obj in scene and after-math.
        /// <summary>
        /// The order matters. Unsubscribe first so a repeated click can't add coins twice. Save the
        /// collection time before resetting the phase and checking, so the check sees a fresh
        /// cooldown and goes to the waiting branch.
        /// </summary>
        void PickOneCoin()
        {
            // this is the case when method is being called during deco mode.
            if (!this.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coin-obj clicked when coin-manager is inactive.");
                return;
            }

            // the listener must be destroyed immediately to prevent one more count.
            this.CurCoinObj.onCoinObjClickedHandler -= OnCoinObjClicked;
            // add coin to player's possession.
            PlayerDataManager.Instance.AddCoin(this.CurCoinObj.AmountOfCoins, this.coinSpawnPos);

            // play coin-collection sound-efx.
            SoundEfxManager.Instance.PlaySoundEfx(SoundEfxCode.CollectCoin);

            // destory current coin-pack
            Destroy(this.CurCoinObj.gameObject);
            this.CurCoinObj = null;

            // refresh current time as last time action to record.
            GameTimer.Instance.UpdateLastActionTimeAndSaveIt(TimeActionIdx.LastCoinCollectionTime);
            
            // reset work phase so we can check next time. 
            this.myWorkPhase = WorkPhase.WaitingForNextCoin;

            // check for next check.
            CheckAndSpawnNewCoinObj();

            // Invoke by name: renaming EnableWaitTimeReminderInScene breaks this delayed call.
            Invoke("EnableWaitTimeReminderInScene", 2f);

            myWaitTimeReminderOnMap.SetIsCoinReady(false, true);
        }

        void OnCoinObjClicked(object sender, System.EventArgs e)
        {
            PickOneCoin();
            // report event for tutorial.
            onCoinPickedHandler?.Invoke(this, System.EventArgs.Empty);
        }
        #endregion
    }
}
