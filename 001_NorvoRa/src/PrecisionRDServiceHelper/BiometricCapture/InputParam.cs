/*
 * Turns one request's XML into typed fields and then checks its two enum fields. parseString reads
 * each attribute, taking a missing one as empty text, and maps RequestType and CaptureComponent by
 * their [Description] text. validateparameter is a separate call, made afterwards with those two
 * fields, so a parsed request has not yet been checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrecisionRDServiceHelper.BiometricCapture
{
    /// <summary>
    /// One request: an XML element whose attributes are RequestType, CaptureComponent, fCount,
    /// FingerID (comma-separated finger numbers 1 to 10), IsGUIRequired, txno and tkn.
    /// </summary>
    public class InputParam
    {
        public Constant.Request_Type RequestType;
        public Constant.Capture_Component CaptureCompnent;
        public string fCount = String.Empty;
        public List<int> FingerID = new List<int>();
        public string IsGUIRequired = String.Empty;
        public string txno = String.Empty;
        public string tkn = String.Empty;

        /// <summary>
        /// A type or component that names no [Description] is kept as -1, which validateparameter
        /// refuses.
        /// </summary>
        public void parseString(string request)
        {
            // Malformed XML throws here, before any field is changed.
            XElement element = XElement.Parse(request);
            RequestType = (Constant.Request_Type)Find(typeof(Constant.Request_Type), Attribute(element, "RequestType"));
            // Matched against the description, not the member name: "LOCAL_CAPTURE" gives
            // CAPTURE_COMPONENT_LOCAL_CAPTURE, and an absent attribute gives -1.
            CaptureCompnent = (Constant.Capture_Component)Find(typeof(Constant.Capture_Component), Attribute(element, "CaptureComponent"));
            fCount = Attribute(element, "fCount");
            // "4,10,1" gives [4, 10, 1] in that order; empty entries are dropped, so a missing
            // attribute gives an empty list, and a non-number throws FormatException.
            FingerID = Attribute(element, "FingerID").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            IsGUIRequired = Attribute(element, "IsGUIRequired");
            txno = Attribute(element, "txno");
            tkn = Attribute(element, "tkn");
        }

        public void validateparameter(Constant.Request_Type type, Constant.Capture_Component component)
        {
            // Enum.IsDefined is false for the -1 that Find returns, so an unknown name such as
            // "USB" ends in a PBException carrying 711.
            if (!Enum.IsDefined(typeof(Constant.Request_Type), type) || !Enum.IsDefined(typeof(Constant.Capture_Component), component))
            {
                throw new PBException(ErrorCode.INVALID_REQUEST_PARAM);
            }
        }

        private static string Attribute(XElement element, string name)
        {
            return (string)element.Attribute(name) ?? String.Empty;
        }

        private static int Find(Type type, string description)
        {
            foreach (Enum value in Enum.GetValues(type))
            {
                if (Constant.EnumDescription(value) == description)
                {
                    return Convert.ToInt32(value);
                }
            }
            return -1;
        }
    }
}
