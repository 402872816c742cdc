/*
 * Holds the fixed values the capture service shares: the 0 and 1 returns of the token methods,
 * result codes, log headers, messages, the ten finger names and the two request enums. Requests
 * name enum members by their [Description] text, which InputParam.Find compares through
 * EnumDescription, so changing a description changes what requests must send.
 */
using System;
using System.ComponentModel;

namespace PrecisionRDServiceHelper
{
    /// <summary>
    /// Constants of the capture service: counts, result codes, log headers and message texts.
    /// </summary>
    public static class Constant
    {
        public const int ZERO = 0;
        /// <summary>
        /// ZERO is what ValidateToken and FormInternalToken return on a match or a formed token,
        /// and ONE is what they return on failure.
        /// </summary>
        public const int ONE = 1;

        /// <summary>
        /// Result codes that RDService reports in OutputParam.ErrorCode.
        /// </summary>
        public const string CAPTURE_SUCCESS = "0";
        /// <summary>
        /// "720" is what NIsScannerConnected reports, with DEVICE_CONNECTIVITY_ERROR, when the
        /// scanner is not connected.
        /// </summary>
        public const string ERROR_CODE_ZERO = "720";
        public const string PORT_CONFLICT = "740";

        /// <summary>
        /// Header texts of the kind Logger.WriteLog puts into each line.
        /// </summary>
        public const string COMMUNICATION_APPLICATION_HEADER = "RDServiceApp";
        public const string COMMUNICATION_HELPER_HEADER = "RDServiceHelper";

        public const string DEVICE_ERROR_MSG = "The capture data could not be formed.";
        public const string ERROR_OCCURRED_WHILE_CAPTURE_FP = "An error occurred while capturing the fingerprint.";
        public const string DEVICE_CONNECTIVITY_ERROR = "The scanner is not connected.";
        public const string PORT_CONFLICT_ERROR = "The scanner's port is in use by another program.";
        public const string CAPTURE_ABORTED_BY_USER = "Capture aborted by the user.";
        public const string EXCEPTION_RESPONSE = "Exception while capturing: ";
        public const string CREATING_HANDLE = "Waiting for the capture window's handle.";
        public const string CAPTURE_FP_FUNCTION = "Exception in the fingerprint capture: ";
        public const string UID_DATA_CAPTURE_FP_ERROR = "Exception while forming the capture data: ";
        public const string GUI_INITIALISION = "Exception while starting the capture window: ";
        public const string ABORT_FP_ERROR = "Exception while aborting the capture: ";

        public const string L0_FINGERPRINT_CAPTURE = "Place your finger on the scanner.";
        /// <summary>
        /// Ends in a space so text can follow it; the tests wait for the capture window's message
        /// to start with it.
        /// </summary>
        public const string CAPTURE = "Click to capture the ";
        public const string TEXTWAIT = ".";
        public const string OFFWARD_FROM = "Capturing finger ";
        public const string OF_CAPS = " of ";
        /// <summary>
        /// The capture window's message contains this after one finger is taken and before the next
        /// click.
        /// </summary>
        public const string CAPTURED_SUCCESSFULLY_AWAIT_EQUAL_MSG = " captured successfully. Next: ";
        public const string BUT_ERROR_OCCURRED_PLS_RETRY = " captured. Forming the capture data.";
        public const string CAPTURE_FAILED = ": capture failed, click to retry.";
        public const string NO_DEVICE_FOUND = ": nothing was captured, click to retry.";

        /// <summary>
        /// Ten finger names, from left little finger to right little finger, followed by
        /// FINGERNOTCAPTURED.
        /// </summary>
        public const string LEFTHANDLITTLE = "left little finger";
        public const string LEFTHANDRING = "left ring finger";
        public const string LEFTHANDMIDDLE = "left middle finger";
        public const string LEFTHANDINDEX = "left index finger";
        public const string LEFTHANDTHUMB = "left thumb";
        public const string RIGHTHANDTHUMB = "right thumb";
        public const string RIGHTHANDINDEX = "right index finger";
        public const string RIGHTHANDMIDDLE = "right middle finger";
        public const string RIGHTHANDRING = "right ring finger";
        public const string RIGHTHANDLITTLE = "right little finger";
        public const string FINGERNOTCAPTURED = "no further finger";

        public enum Request_Type
        {
            /// <summary>
            /// Here the descriptions equal the member names; the values run from 0 for RD_SERVICE
            /// to 3 for CAPTURE.
            /// </summary>
            [Description("RD_SERVICE")] RD_SERVICE,
            [Description("DEVICE_READY")] DEVICE_READY,
            [Description("DEVICE_INFO")] DEVICE_INFO,
            [Description("CAPTURE")] CAPTURE
        }

        public enum Capture_Component
        {
            /// <summary>
            /// These descriptions drop the CAPTURE_COMPONENT_ prefix, so requests send
            /// "SERVICE_DEVICE" or "LOCAL_CAPTURE".
            /// </summary>
            [Description("SERVICE_DEVICE")] CAPTURE_COMPONENT_SERVICE_DEVICE,
            [Description("LOCAL_CAPTURE")] CAPTURE_COMPONENT_LOCAL_CAPTURE
        }

        /// <summary>
        /// Returns the [Description] name of an enum value.
        /// </summary>
        public static string EnumDescription(Enum value)
        {
            // Looks up the enum field named by the value. Every member of both enums carries
            // [Description], and Find passes in only defined values, so the lookup finds an
            // attribute.
            DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(DescriptionAttribute));
            // A member without [Description] would leave attribute null, and reading Description
            // would then throw NullReferenceException.
            return attribute.Description;
        }
    }
}
