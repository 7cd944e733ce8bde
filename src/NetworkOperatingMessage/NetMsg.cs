using UnityEngine;

namespace NetworkOperatingMessage
{
    [System.Serializable]
    public abstract class NetMsg
    {
        public byte OP { set; get; }

        public NetMsg()
        {
            OP = 0;// Net_Null
        }
    }
}
