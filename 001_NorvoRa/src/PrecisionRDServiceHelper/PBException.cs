using System;

namespace PrecisionRDServiceHelper
{
    /// <summary>
    /// A failure that carries one of the ErrorCode values.
    /// </summary>
    public class PBException : Exception
    {
        public int ErrorCode { get; private set; }

        public PBException(int errorCode)
            : base("Error code " + errorCode)
        {
            ErrorCode = errorCode;
        }
    }
}
