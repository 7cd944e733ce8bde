/*
 * Base of all network messages: OP carries the code that receivers dispatch on, and it stays
 * NetOP.None until a subclass constructor sets it.
 */
using UnityEngine;

namespace NetworkOperatingMessage
{
    [System.Serializable]
    public abstract class NetMsg
    {
        public byte OP { set; get; }

        public NetMsg()
        {
            OP = NetOP.None;
        }
    }
}
