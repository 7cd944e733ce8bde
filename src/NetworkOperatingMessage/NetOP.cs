/*
 * Integer operation codes for network messages, with 0 meaning none; as const ints, their values
 * are compiled into the calling code.
 */
using UnityEngine;

namespace NetworkOperatingMessage
{
    public static class NetOP
    {
        public const int None = 0;

        public const int SyncTimeAndVersion = 1;

        public const int ReportPlayerProfile = 2;

        public const int ReportAdPlayed = 3;

        public const int RequestServerTime = 4;
    }
}
