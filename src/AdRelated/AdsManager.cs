/*
 * Drives a rewarded ad from request to reward. RewardedAdsManager freezes the game, opens a
 * loading panel and makes sure the ads SDK is initialized through AdInitializer, retrying a
 * limited number of times. It then loads the ad unit for the current platform, and shows the ad
 * when the panel's fade-out ends, but only if the load callback has already marked it ready.
 * Completion, load failure, show failure and init failure each reach listeners through an
 * EventHandler field. A completed view is reported to the server, connecting first if needed, and
 * AdInitializer holds the init flag that LoadAd checks before each load.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

using NetworkRelated;
using UIRelated;

namespace AdRelated
{
    //This sample only covers the Load and Show portions of Unity Ads SDK integration. 
    //Please refer to: https://docs.unity.com/ads/ImplementingRewardedAdsAndroid.html for
    //additional steps, such as store-based configuration.
    public class RewardedAdsManager : MonoBehaviour, IUnityAdsLoadListener, IUnityAdsShowListener
    {
        /// <summary>
        /// Chosen in Awake from the two ids below: the iPhone player gets the iOS id and every
        /// other platform gets the Android id; the load and show callbacks are matched against it.
        /// </summary>
        string _adUnitId;

        string _androidAdUnitId = "Rewarded_Android";
        string _iOsAdUnitId = "Rewarded_iOS";

        /// <summary>
        /// Must be assigned in the Inspector, because Awake subscribes to it without a null check.
        /// </summary>
        [SerializeField]
        AdInitializer myAdInitializer;

        /// <summary>
        /// The manager never removes subscribers from these four events; each listener adds and
        /// removes its own handlers around one ad request.
        /// </summary>
        public EventHandler onAdsShowDoneHandler;
        public EventHandler onAdsShowFailedHandler;
        public EventHandler onAdLoadFailedHandler;
        public EventHandler onAdInitFailedHandler;

        /// <summary>
        /// Counts consecutive init failures and is reset to 0 when a new request starts or init
        /// succeeds. With maxAdInitAttempt 3, failures 1 and 2 each schedule a retry 2 seconds
        /// later, and the third failure gives up.
        /// </summary>
        int curAdInitAttempt;
        [SerializeField]
        int maxAdInitAttempt = 3;

        [SerializeField]
        MainPanelCtrlBase panelAdLoadPage;

        public static RewardedAdsManager Instance { get; private set; }

        public bool IsReadyToPlayAd { get; private set; }

        void Awake()
        {
            // Singleton: a duplicate destroys its GameObject, but Destroy only takes effect at the
            // end of the frame, so the rest of Awake still runs for it and its subscriptions are
            // removed again in OnDestroy.
            if (Instance == null)
            {
                Instance = this;                
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            // Get the Ad Unit ID for the current platform:
            _adUnitId = (Application.platform == RuntimePlatform.IPhonePlayer)
                ? _iOsAdUnitId
                : _androidAdUnitId;

            IsReadyToPlayAd = false;

            // These subscriptions route both the first init and every retry into LoadAd or into
            // the retry counter.
            myAdInitializer.onInitDoneHandler += OnInitializerDone;
            myAdInitializer.onInitFailedHandler += OnInitializerFailed;
        }

        private void OnDestroy()
        {
            // Unity's overloaded comparison also treats an already destroyed initializer as null
            // here.
            if (myAdInitializer != null)
            {
                myAdInitializer.onInitDoneHandler -= OnInitializerDone;
                myAdInitializer.onInitFailedHandler -= OnInitializerFailed;
            }
        }

        // Load content to the Ad Unit:
        public void LoadAndPresentAd()
        {
            // The fade-out handler removes itself on its first call, so each request makes one
            // show attempt after the loading panel has closed.
            MainManager.Instance.FreezeEverything();
            panelAdLoadPage.OnMyUIButtonClicked();
            panelAdLoadPage.onPanelFadeOutAnimDoneHandler += OnLoadingPageClosed;

            // If already initialized, load at once; otherwise restart the attempt count and
            // initialize, and OnInitializerDone continues with LoadAd.
            if (myAdInitializer.IsInitDone)
            {
                LoadAd();
                return;
            }

            curAdInitAttempt = 0;            
            myAdInitializer.InitializeAds();
        }

        private void OnInitializerDone(object sender, EventArgs e)
        {
            curAdInitAttempt = 0;
            LoadAd();
        }

        private void OnInitializerFailed(object sender, EventArgs e)
        {
            curAdInitAttempt++;
            if (curAdInitAttempt < maxAdInitAttempt)
            {
                float invoke_delay = 2f;
                // Invoke looks the method up by its name string, so renaming ReInitAdModule
                // silently stops the retries.
                Invoke("ReInitAdModule", invoke_delay);

                return;
            }

            // Gives up after the last attempt: makes the same UI call that the load callbacks
            // make, then raises onAdInitFailedHandler.
            MainUIManager.Instance.OnPanelSurroundingClicked(true);
            onAdInitFailedHandler?.Invoke(this, EventArgs.Empty);
        }

        private void ReInitAdModule()
        {
            Debug.Log("re-init attempt:" + curAdInitAttempt.ToString() + ", max attempt:" + maxAdInitAttempt.ToString());
            myAdInitializer.InitializeAds();
        }

        void LoadAd()
        {
            // Loading before initialization is not attempted; initialization is requested instead,
            // and its success callback calls LoadAd again.
            if (!myAdInitializer.IsInitDone)
            {
                // reinit ad module?
                ReInitAdModule();
                return;
            }

            // Cleared before each load, so a ready flag left over from an earlier ad cannot let
            // ShowAdIfLoaded show an unloaded unit.
            IsReadyToPlayAd = false;
            // IMPORTANT! Only load content AFTER initialization (in this example, initialization is handled in a different script).
            Advertisement.Load(_adUnitId, this);
        }

        public void OnUnityAdsAdLoaded(string adUnitId)
        {
            if (adUnitId.Equals(_adUnitId))
            {
                // The flag is set before the UI call, so it is already true when the loading
                // panel's fade-out reaches ShowAdIfLoaded.
                IsReadyToPlayAd = true;
                MainUIManager.Instance.OnPanelSurroundingClicked(true);
            }
        }

        // Implement Load Listener and Show Listener interface methods: 
        public void OnUnityAdsFailedToLoad(string adUnitId, UnityAdsLoadError error, string message)
        {
            // Optionally execute code if the Ad Unit fails to load, such as attempting to try again.
            Debug.Log($"Error loading Ad Unit {adUnitId}: {error.ToString()} - {message}");
            // With the flag false, ShowAdIfLoaded skips the show when the loading panel closes.
            IsReadyToPlayAd = false;

            MainUIManager.Instance.OnPanelSurroundingClicked(true);

            onAdLoadFailedHandler?.Invoke(this, EventArgs.Empty); 
        }

        private void OnLoadingPageClosed(object sender, EventArgs e)
        {
            // Unsubscribed before showing, so later fade-outs of the same panel do not show
            // another ad.
            panelAdLoadPage.onPanelFadeOutAnimDoneHandler -= OnLoadingPageClosed;
            ShowAdIfLoaded();
        }

        /// <summary>
        /// Returns false and shows nothing while the ad is not loaded, whether the load failed or
        /// is still pending.
        /// </summary>
        private bool ShowAdIfLoaded()
        {
            if (!IsReadyToPlayAd)
            {
                return false;
            }

            Advertisement.Show(_adUnitId, this);
            return true;
        }        

        /// <summary>
        /// Maps a ShowResult: Finished clears readiness, raises the done event and reports the
        /// view; Skipped only logs; Failed raises the show-failed event unless initialization is
        /// not done.
        /// </summary>
        void HandleShowResult(ShowResult result)
        {
            if (result == ShowResult.Finished)
            {
                Debug.Log("Video completed - Offer a reward to the player");
                IsReadyToPlayAd = false;
                onAdsShowDoneHandler?.Invoke(this, EventArgs.Empty);

                CheckConnectionAndSendReportAdPlayed();
            }
            else if (result == ShowResult.Skipped)
            {
                Debug.LogWarning("Video was skipped - Do NOT reward the player");

            }
            else if (result == ShowResult.Failed)
            {
                Debug.LogError("meh Video failed to show");

                if (!myAdInitializer.IsInitDone)
                {
                    return;
                }
                onAdsShowFailedHandler?.Invoke(this, EventArgs.Empty);
            }
        }

        public void OnUnityAdsShowComplete(string adUnitId, UnityAdsShowCompletionState showCompletionState)
        {
            Debug.Log("ad show complete. ad-unit-id:" + adUnitId + ". complete state:" + showCompletionState.ToString());
            // The reward path runs only for this manager's unit with state COMPLETED; a skipped or
            // unknown completion just logs. Readiness is cleared because a shown ad has to be
            // loaded again.
            if (adUnitId.Equals(_adUnitId) && showCompletionState.Equals(UnityAdsShowCompletionState.COMPLETED))
            {
                // Grant a reward.
                IsReadyToPlayAd = false;
                onAdsShowDoneHandler?.Invoke(this, EventArgs.Empty);

                CheckConnectionAndSendReportAdPlayed();
            }
        }
        public void OnUnityAdsShowFailure(string adUnitId, UnityAdsShowError error, string message)
        {
            // While the SDK is not initialized, show failures are dropped and listeners get no
            // failure event.
            if (!myAdInitializer.IsInitDone)
            {
                return;
            }
            Debug.Log($"Error showing Ad Unit {adUnitId}: {error.ToString()} - {message}");
            onAdsShowFailedHandler?.Invoke(this, EventArgs.Empty);
        }
        public void OnUnityAdsShowStart(string adUnitId) 
        {
            Debug.Log("ad start showing");
        }
        public void OnUnityAdsShowClick(string adUnitId) { }

        private void CheckConnectionAndSendReportAdPlayed()
        {
            // When the network client was never started, the view report is dropped.
            if (!NetworkClient.Instance.IsStarted)
            {
                // local mode
                return;
            }

            if (NetworkClient.Instance.CurConnectionState == NetworkConnectionStatus.Connected)
            {
                NetworkClient.Instance.SendReportAdPlayed();
            }
            else
            {
                // Not connected: the report waits for the next server data sync. A new connection
                // is opened only from Disconnected; any other state waits for the sync alone.
                ServerDataManager.Instance.onServerDataSyncedHandler += AdsManagerRespondForServerDataSynced;

                if (NetworkClient.Instance.CurConnectionState == NetworkConnectionStatus.Disconnected)
                {
                    NetworkClient.Instance.ConnectToServer();
                }
            }
        }

        private void AdsManagerRespondForServerDataSynced(object sender, EventArgs e)
        {
            // One-shot handler: it removes itself before sending, so later syncs do not resend the
            // report.
            ServerDataManager.Instance.onServerDataSyncedHandler -= AdsManagerRespondForServerDataSynced;

            NetworkClient.Instance.SendReportAdPlayed();
            if (NetworkClient.Instance.DisconnectWhenReceivedServerTime)
            {
                float delay_time = 1.0f;
                // When the client is set to disconnect after receiving server time, the disconnect
                // runs 1 second after the report, again through a name-based Invoke.
                Invoke("AdsManagerRequestToDisconnectFromServer", delay_time);
            }
        }

        private void AdsManagerRequestToDisconnectFromServer()
        {
            NetworkClient.Instance.DisconnectFromServer();
        }
    }

    /// <summary>
    /// Picks the game id for the platform the same way the manager picks its ad unit id,
    /// initializes with test mode off and reports the result through IsInitDone and two events.
    /// </summary>
    public class AdInitializer : MonoBehaviour, IUnityAdsInitializationListener
    {
        [SerializeField] string _androidGameId;
        [SerializeField] string _iOsGameId;
        [SerializeField] bool _enablePerPlacementMode = true;

        string _gameId;

        public EventHandler onInitDoneHandler;
        public EventHandler onInitFailedHandler;

        public bool IsInitDone { get; private set; }

        public void InitializeAds()
        {
            Debug.Log("initing ad... is-init?" + Advertisement.isInitialized.ToString());
            bool testMode = false;

            _gameId = (Application.platform == RuntimePlatform.IPhonePlayer)
            ? _iOsGameId
            : _androidGameId;
            // Passes itself as the listener, so the SDK's completion or failure callback below
            // sets IsInitDone.
            Advertisement.Initialize(_gameId, testMode, _enablePerPlacementMode, this);
        }

        public void OnInitializationComplete()
        {
            // Set before raising the event, because the manager's handler calls LoadAd, which
            // checks this flag.
            IsInitDone = true;
            onInitDoneHandler?.Invoke(this, EventArgs.Empty);
        }

        public void OnInitializationFailed(UnityAdsInitializationError error, string message)
        {
            Debug.LogError($"Unity Ads Initialization Failed: {error.ToString()} - {message}");
            // A failure after an earlier success clears the flag again, so later LoadAd calls
            // request initialization first.
            IsInitDone = false;

            onInitFailedHandler?.Invoke(this, EventArgs.Empty);
        }
    }
}
