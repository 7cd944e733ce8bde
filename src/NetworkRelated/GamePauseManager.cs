/*
 * Handles the network side of the app leaving and returning to the foreground. Pausing freezes the
 * derived server clock. On resume, when a network client was started, the title scene handles it
 * itself; in the main game a waiting page blocks play until server data resyncs; any other scene
 * disconnects and returns to the title.
 */
using UnityEngine;

namespace NetworkRelated
{
    public class GamePauseManager : MonoBehaviour
    {
        public static GamePauseManager Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                if (Instance != this)
                {
                    Destroy(gameObject);
                }
            }
        }

        public void ProcessNetworkWhenPaused()
        {
            ServerDataManager.Instance.OnGameIsPaused();
        }

        public void ProcessNetworkWhenResumed()
        {
            if (!NetworkClient.Instance.IsStarted)
            {
                return;
            }

            if (GameManagerBtwScenes.Instance.CurSceneLevel == SceneLevel.Title)
            {
                TitleRelated.TitleManager.Instance.OnGameResumedAtTitleScene();
            }
            else if (GameManagerBtwScenes.Instance.CurSceneLevel == SceneLevel.MainGame)
            {
                if (NetworkClient.Instance.CurConnectionState == NetworkConnectionStatus.Connected)
                {
                    return;
                }

                // The handler is added before connecting so that a sync arriving after
                // ConnectToServer is not missed, and it removes itself on the first sync. Only a
                // Disconnected client is told to connect; other unconnected states just wait for
                // the sync.
                ServerDataManager.Instance.onServerDataSyncedHandler += PauseManagerRespondToServerDataSynced;
                if (NetworkClient.Instance.CurConnectionState == NetworkConnectionStatus.Disconnected)
                {
                    NetworkClient.Instance.ConnectToServer();
                }
                MainManager.Instance.SetEnableResumeWaitingPage(true);
                Debug.Log("loading page where player can do nothing until server data received.");
            }
            else
            {
                NetworkClient.Instance.DisconnectFromServer();
                GameManagerBtwScenes.Instance.LoadToScene(SceneLevel.Title);
            }
        }

        void PauseManagerRespondToServerDataSynced(object sender, System.EventArgs e)
        {
            ServerDataManager.Instance.onServerDataSyncedHandler -= PauseManagerRespondToServerDataSynced;
            Debug.Log("server data received. resuming the game");

            if (NetworkClient.Instance.DisconnectWhenReceivedServerTime)
            {
                // Invoke names the method as a string, so it must stay in step with
                // PauseManagerToDisconnectFromServer; the waiting page closes at once, before that
                // delay ends.
                Invoke("PauseManagerToDisconnectFromServer", 1.5f);
            }

            MainManager.Instance.SetEnableResumeWaitingPage(false);
        }

        void PauseManagerToDisconnectFromServer()
        {
            NetworkClient.Instance.DisconnectFromServer();
        }
    }
}
