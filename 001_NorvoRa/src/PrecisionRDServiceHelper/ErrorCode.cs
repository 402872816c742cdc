namespace PrecisionRDServiceHelper
{
    /// <summary>
    /// Error codes of the capture service.
    /// </summary>
    public static class ErrorCode
    {
        public const int NO_CAPTURE_OR_PID_PROVIDED = 710;
        public const int INVALID_REQUEST_PARAM = 711;
        public const int CAPTURE_FAILED = 712;
    }
}
