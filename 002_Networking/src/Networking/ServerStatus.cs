/*
 * Carries a reply's status and message, starting with the failure status and an empty message
 * until parsing overwrites them.
 */
using PrecisionManagementApp;
using PrecisionManagementHelper;
using System;

namespace Networking
{
    internal class ServerStatus
    {
        public string Status { get; set; }

        public string Message { get; set; }

        public ServerStatus()
        {
            Status = Constants.g_clsPasswordResetRequestFailed;
            Message = String.Empty;
        }
    }
}
