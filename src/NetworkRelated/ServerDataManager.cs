/*
 * Keeps a clock derived from the last server time sync, or uses the local clock when server time
 * is disabled. UpdateServerData records the server time together with the local moment it arrived
 * and notifies listeners. OnGameIsPaused clears the synced flag, so the derived clock freezes
 * until the next sync.
 */
using UnityEngine;
using System;

namespace NetworkRelated
{
    public class ServerDataManager : MonoBehaviour
    {
        public static ServerDataManager Instance { get; private set; }

        [SerializeField] bool enableServerTime = false;

        public string ServerVersion { get; private set; }

        DateTime ServerTimeValue;
        DateTime LocalTimeWhenReceivedServerSync;
        public bool HasSyncedWithServer { get; private set; }
        DateTime LocalTimeWhenPaused;

        public EventHandler onServerDataSyncedHandler;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);

            HasSyncedWithServer = false;
        }

        public void UpdateServerData(DateTime server_time, string server_version)
        {
            this.ServerTimeValue = server_time;
            this.LocalTimeWhenReceivedServerSync = DateTime.Now;
            this.ServerVersion = server_version;
            this.HasSyncedWithServer = true;

            onServerDataSyncedHandler?.Invoke(this, EventArgs.Empty);
        }

        public void OnGameIsPaused()
        {
            LocalTimeWhenPaused = DateTime.Now;
            HasSyncedWithServer = false;
        }

        public DateTime SystemTimeNow
        {
            get
            {
                if (enableServerTime)
                {
                    // While synced, server time advances with local elapsed time; while unsynced
                    // it stays at the pause moment. Example: synced at server 12:00 when local
                    // time was 09:00 and paused at local 09:30, the value stays 12:30 until the
                    // next UpdateServerData. With no sync or pause yet, all three fields are
                    // default DateTime, which gives DateTime.MinValue.
                    DateTime reference_local_time_val = HasSyncedWithServer ? DateTime.Now : LocalTimeWhenPaused;
                    return ServerTimeValue + (reference_local_time_val - LocalTimeWhenReceivedServerSync);
                }
                else
                {
                    return DateTime.Now;
                }
            }
        }
    }
}
