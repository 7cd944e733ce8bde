/*
 * Drives the title screen through its panels: connecting, login button, connection failed and
 * click to start. It starts the network client once login is known, reacts to the client's
 * disconnect event and the server sync event, and enables the click-anywhere detector only on
 * panels where a click means something. Click to start appears only after login is done and
 * ServerDataManager reports a sync. The panel stored in CurTitlePanelType decides what a click
 * does.
 */
using NetworkRelated;
using UnityEngine;
using UnityEngine.UI;

namespace TitleRelated
{
    /// <summary>
    /// manage the whole title things
    /// </summary>
    public class TitleManager : MonoBehaviour
    {
        // Singleton
        public static TitleManager Instance { get; private set; }

        [SerializeField]
        private Text textSysDebugMessage;

        [SerializeField]
        private SceneCtrlAtTitle mySceneLoadCtrl;

        [SerializeField]
        private TitlePanelCtrl_Base[] myTitlePanelCtrls;

        [SerializeField]
        private TitleClickDetector myClickDetector;

        public TitlePanelType CurTitlePanelType { get; private set; }

        /// <summary>
        /// Set once login finishes; CheckAndProceedToStartClickDetector waits for this as well as
        /// for the server sync.
        /// </summary>
        private bool isTapLoginDone = false;

        /// <summary>
        /// Unlike NetworkClient, this singleton is not kept across scene loads.
        /// </summary>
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
        }

        // Start is called before the first frame update
        void Start()
        {
            // initialize the panel
            for (int i = 0; i < myTitlePanelCtrls.Length; i++)
                myTitlePanelCtrls[i].Init();

            // The null checks let the scene start without these managers, but
            // CheckConnectionAndShowRelatedPanel below still needs NetworkClient.Instance.
            if (ServerDataManager.Instance != null)
            {
                ServerDataManager.Instance.onServerDataSyncedHandler += OnServerDataSynced;
            }
            if (NetworkClient.Instance != null)
            {
                NetworkClient.Instance.onDisconnectedHandler += OnClientDisconnected;
            }

            CheckConnectionAndShowRelatedPanel();
        }

        private void OnDestroy()
        {
            if (ServerDataManager.Instance != null)
            {
                ServerDataManager.Instance.onServerDataSyncedHandler -= OnServerDataSynced;
            }
            if (NetworkClient.Instance != null)
            {
                NetworkClient.Instance.onDisconnectedHandler -= OnClientDisconnected;
            }
        }


        // methods-----------------------
        private void CheckConnectionAndShowRelatedPanel()
        {
            // Disconnected before Init means login has not finished, so the connecting panel waits
            // with clicks off. Disconnected after Init means a connect failed or dropped, so the
            // failure panel enables clicks for a retry. Connected also shows the connecting panel,
            // which stays until the sync replaces it.
            NetworkConnectionStatus cur_connection_state = NetworkClient.Instance.CurConnectionState;
            switch (cur_connection_state)
            {
                case NetworkConnectionStatus.Disconnected:
                    if (!NetworkClient.Instance.IsStarted)
                    {
                        TurnOnSpecifiedPanelAndCloseOthers(TitlePanelType.Panel_Connecting);
                        myClickDetector.SetEnableDetectClick(false);
                        break;
                    }
                    TurnOnSpecifiedPanelAndCloseOthers(TitlePanelType.Panel_ConnectionFailed);
                    myClickDetector.SetEnableDetectClick(true);
                    break;
                case NetworkConnectionStatus.Connecting:
                case NetworkConnectionStatus.Connected:
                    TurnOnSpecifiedPanelAndCloseOthers(TitlePanelType.Panel_Connecting);
                    myClickDetector.SetEnableDetectClick(false);
                    break;
                default:
                    break;
            }
        }

        private void OnClientDisconnected(object sender, System.EventArgs e)
        {
            // A disconnect the server asked for after a completed sync is expected; returning here
            // keeps the click-to-start panel instead of showing connection failed.
            if (NetworkClient.Instance.DisconnectWhenReceivedServerTime && ServerDataManager.Instance.HasSyncedWithServer)
            {

                return;
            }
            CheckConnectionAndShowRelatedPanel();
        }

        public void OnServerDataSynced(object sender, System.EventArgs e)
        {
            CheckAndProceedToStartClickDetector();
        }




        // external interactions------------------------
        public void OnGameResumedAtTitleScene()//called upon focus on game app
        {
            CheckConnectionAndShowRelatedPanel();
        }


        /// <summary>
        /// at the beginning of scene loading, check if Tap-Login has been done before.<br/>
        /// if so, bypass the login panel
        /// </summary>
        public void OnInitalTapLoginStateCheckDone(bool previously_logged_in, string tap_username, string tap_user_id)
        {
            if (previously_logged_in)
            {
                OnTapLoginProcessDone(tap_username, tap_user_id);
            }
            else
            {
                TurnOnSpecifiedPanelAndCloseOthers(TitlePanelType.Panel_TapLoginButoon);
            }
        }

        /// <summary>
        /// upon Tap-Login is done
        /// </summary>
        public void OnTapLoginProcessDone(string tap_username, string tap_user_id)
        {
            // The profile is stored first so later messages carry the names. Init runs before
            // ConnectToServer because connecting does nothing until the client is started. Each
            // call is a no-op when the client is already started or already connecting or
            // connected.
            isTapLoginDone = true;
            NetworkClient.Instance.OnTaptapProfileReceived(tap_username, tap_user_id);
            NetworkClient.Instance.Init();
            NetworkClient.Instance.ConnectToServer();
        }

        /// <summary>
        /// start click detector once tap-login is done and server time is synced
        /// </summary>
        private void CheckAndProceedToStartClickDetector()
        {
            if (!isTapLoginDone) // if not finished tap-login, stop proceeding
            {
                return;
            }

            if (!ServerDataManager.Instance.HasSyncedWithServer) // if server time data is not synced, stop proceeding
            {
                return;
            }

            // SendPlayerProfile sends only once per NetworkClient, so repeated syncs do not resend
            // the profile.
            NetworkClient.Instance.SendPlayerProfile();//send player profile when everything is sorted out

            if (NetworkClient.Instance.DisconnectWhenReceivedServerTime)
            {
                // Invoke finds the method by its name string, so renaming
                // TitleManagerRequestToDisconnectFromServer breaks this without a compile error.
                // The one-second delay puts the disconnect after the profile send just above.
                Invoke("TitleManagerRequestToDisconnectFromServer", 1f);
            }

            TurnOnSpecifiedPanelAndCloseOthers(TitlePanelType.Panel_ClickToStart);
            myClickDetector.SetEnableDetectClick(true);
        }

        private void TitleManagerRequestToDisconnectFromServer()
        {
            NetworkClient.Instance.DisconnectFromServer();
        }

        /// <summary>
        /// everything is done. click anywhere to proceed with game start<br/>
        /// OR: connection to server might have failed. click anywhere to retry.
        /// </summary>
        public void OnClickAnywhereDetected()
        {
            // A click starts the game only on the click-to-start panel and retries the connection
            // only on the failure panel; on any other panel it does nothing.
            if (CurTitlePanelType == TitlePanelType.Panel_ClickToStart)
            {
                mySceneLoadCtrl.StartMaskingAndLoadToMainGame();
            }
            else if (CurTitlePanelType == TitlePanelType.Panel_ConnectionFailed)
            {
                NetworkClient.Instance.ConnectToServer();
                TurnOnSpecifiedPanelAndCloseOthers(TitlePanelType.Panel_Connecting);
            }
        }

        /// <summary>
        /// Records the panel first, then disables every controller of another type before enabling
        /// those of the requested type, so only the chosen type ends up shown.
        /// </summary>
        private void TurnOnSpecifiedPanelAndCloseOthers(TitlePanelType panel_type)
        {
            Debug.Log("turing on " + panel_type);

            CurTitlePanelType = panel_type;
            //first close all other panels
            foreach (var item in myTitlePanelCtrls)
            {
                if (panel_type != item.MyPanelType)
                {
                    item.SetEnableMyPanel(false);
                }
            }
            //then, turn on my panel
            foreach (var item in myTitlePanelCtrls)
            {
                if (item.MyPanelType == panel_type)
                {
                    item.SetEnableMyPanel(true);
                }
            }
        }

        public void UpdateSystemMessage(string message)
        {
            textSysDebugMessage.text = message;
        }
    }
}
