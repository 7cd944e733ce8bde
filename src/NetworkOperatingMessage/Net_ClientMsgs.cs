/*
 * Three client-to-server messages that share the same name and id fields; only the OP code set in
 * each constructor tells them apart. NetworkClient fills the fields from its length-capped profile
 * properties before sending.
 */
using UnityEngine;

namespace NetworkOperatingMessage
{
    // report player profile to server
    [System.Serializable]
    public class Net_ReportProfile : NetMsg
    {
        public Net_ReportProfile()
        {
            OP = NetOP.ReportPlayerProfile;
        }

        public string TaptapUername;
        public string TaptapUserId;
    }

    [System.Serializable]
    public class Net_ReportAdPlayed : NetMsg
    {
        public Net_ReportAdPlayed()
        {
            OP = NetOP.ReportAdPlayed;
        }

        public string TaptapUername;
        public string TaptapUserId;
    }


    [System.Serializable]
    public class Net_RequestServerTime : NetMsg
    {
        public Net_RequestServerTime()
        {
            OP = NetOP.RequestServerTime;
        }

        public string TaptapUername;
        public string TaptapUserId;
    }
}
