/*
 * Connection states ordered from Disconnected (0) through Connecting to Connected (2).
 */
using UnityEngine;

namespace NetworkRelated
{
    public enum NetworkConnectionStatus
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
    }
}
