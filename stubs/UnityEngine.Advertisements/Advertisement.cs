// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): initialises, loads and shows at once, the
// listener callbacks coming on a later frame; every ad is reported as watched to the end.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public enum UnityAdsInitializationError { UNKNOWN, INTERNAL_ERROR, INVALID_ARGUMENT, AD_BLOCKER_DETECTED }
    public enum UnityAdsLoadError { UNKNOWN, INITIALIZE_FAILED, INTERNAL_ERROR, INVALID_ARGUMENT, NO_FILL, TIMEOUT }
    public enum UnityAdsShowError { UNKNOWN, NOT_INITIALIZED, NOT_READY, VIDEO_PLAYER_ERROR, INVALID_ARGUMENT, NO_CONNECTION, ALREADY_SHOWING, INTERNAL_ERROR }
    public enum UnityAdsShowCompletionState { SKIPPED, COMPLETED, UNKNOWN }

    public interface IUnityAdsInitializationListener
    {
        void OnInitializationComplete();
        void OnInitializationFailed(UnityAdsInitializationError error, string message);
    }
    public interface IUnityAdsLoadListener
    {
        void OnUnityAdsAdLoaded(string placementId);
        void OnUnityAdsFailedToLoad(string placementId, UnityAdsLoadError error, string message);
    }
    public interface IUnityAdsShowListener
    {
        void OnUnityAdsShowFailure(string placementId, UnityAdsShowError error, string message);
        void OnUnityAdsShowStart(string placementId);
        void OnUnityAdsShowClick(string placementId);
        void OnUnityAdsShowComplete(string placementId, UnityAdsShowCompletionState showCompletionState);
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        /// <summary>
        /// gameId, testMode and enablePerPlacementLoad are ignored, and initialisation never fails;
        /// the real SDK can call OnInitializationFailed.
        /// </summary>
        public static void Initialize(string gameId, bool testMode, bool enablePerPlacementLoad, IUnityAdsInitializationListener listener)
        {
            EngineLoop.Post(() => { isInitialized = true; listener?.OnInitializationComplete(); });
        }
        public static void Load(string placementId, IUnityAdsLoadListener listener)
        {
            // Every placement loads, even an unknown one; the real SDK can call
            // OnUnityAdsFailedToLoad, for instance with NO_FILL.
            EngineLoop.Post(() => listener?.OnUnityAdsAdLoaded(placementId));
        }
        public static void Show(string placementId, IUnityAdsShowListener listener)
        {
            EngineLoop.Post(() =>
            {
                listener?.OnUnityAdsShowStart(placementId);
                listener?.OnUnityAdsShowComplete(placementId, UnityAdsShowCompletionState.COMPLETED);
            });
        }
    }
}
