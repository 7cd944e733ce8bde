using UnityEngine;

namespace NetworkOperatingMessage
{
    // report player profile to server
    [System.Serializable]
    public class Net_ReportProfile : NetMsg
    {
        public Net_ReportProfile()
        {
            OP = 2;// Net_ReportProfile
        }

        public string TaptapUername;
        public string TaptapUserId;
    }

    [System.Serializable]
    public class Net_ReportAdPlayed : NetMsg
    {
        public Net_ReportAdPlayed()
        {
            OP = 3;
        }

        public string TaptapUername;
        public string TaptapUserId;
    }


    [System.Serializable]
    public class Net_RequestServerTime : NetMsg
    {
        public Net_RequestServerTime()
        {
            OP = 4;// Net_RequestServerTime
        }

        public string TaptapUername;
        public string TaptapUserId;
    }
}
