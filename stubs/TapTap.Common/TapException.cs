// Stand-in for the TapTap SDK's common error type (TapTap.Common.TapException).
using System;

namespace TapTap.Common
{
    public class TapException : Exception
    {
        public int code;
        public string message;
        public TapException(int code, string message) : base(message) { this.code = code; this.message = message; }
    }
}
