/*
 * Shows the local version string, plus a new-version reminder when the server's version differs.
 * The check runs once at Start and again on every ServerDataManager sync event. It does nothing
 * until ServerDataManager exists and has synced.
 */
using UnityEngine;
using UnityEngine.UI;
using NetworkRelated;

namespace TitleRelated
{
    public class VersionDisplayCtrl : MonoBehaviour
    {
        [SerializeField]
        private Text textLocalVersion;

        [SerializeField]
        private GameObject ReminderNewVersion;

        // Start is called before the first frame update
        void Start()
        {
            textLocalVersion.text = GameManagerBtwScenes.Instance.LocalVersionString;
            ReminderNewVersion.SetActive(false);
            CheckVersionAndTurnOnReminderIfNecessary();

            // The sync event is subscribed only if the manager exists, and OnDestroy unsubscribes
            // under the same check.
            if (ServerDataManager.Instance != null)
            {
                ServerDataManager.Instance.onServerDataSyncedHandler += OnServerDataSynced;
            }
        }

        private void OnDestroy()
        {
            if (ServerDataManager.Instance != null)
            {
                ServerDataManager.Instance.onServerDataSyncedHandler -= OnServerDataSynced;
            }
        }

        private void OnServerDataSynced(object sender, System.EventArgs e)
        {
            CheckVersionAndTurnOnReminderIfNecessary();
        }

        private void CheckVersionAndTurnOnReminderIfNecessary()
        {
            if(ServerDataManager.Instance == null || !ServerDataManager.Instance.HasSyncedWithServer)
            {
                return;
            }

            string localVersionString = GameManagerBtwScenes.Instance.LocalVersionString;
            string serverVersionString = ServerDataManager.Instance.ServerVersion;
            // This is a plain string inequality, so any difference, including a local version
            // newer than the server's, shows the reminder.
            if (localVersionString != serverVersionString)
            {
                string log = "version difference detected. local: " + localVersionString +
                    ", server: " + serverVersionString;
                TitleManager.Instance.UpdateSystemMessage(log);
                Debug.Log(log);
                ReminderNewVersion.SetActive(true);
            }
            else
            {
                ReminderNewVersion.SetActive(false);
            }
        }
    }
}
