/*
 * Server reply handled under SyncTimeAndVersion: ServerTime is parsed as a date, and
 * DisconnectWhenReceived asks the client to drop the connection after syncing.
 */
using UnityEngine;

namespace NetworkOperatingMessage
{
    [System.Serializable]
    public class Net_SyncTime : NetMsg
    {
        public Net_SyncTime()
        {
            OP = NetOP.SyncTimeAndVersion;
        }

        //message to be delivered from server
        public string ServerTime;
        public string VersionIndex;
        public bool DisconnectWhenReceived;
    }
}
