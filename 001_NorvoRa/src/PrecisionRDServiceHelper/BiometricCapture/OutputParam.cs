using System;
using System.Xml.Linq;

namespace PrecisionRDServiceHelper.BiometricCapture
{
    /// <summary>
    /// One reply: the result code and message, the transaction's number and token, and the
    /// payload (the scanner's model and serial number, or the formed capture data).
    /// </summary>
    public class OutputParam
    {
        public string ErrorCode = String.Empty;
        public string ErrorMsg = String.Empty;
        public string txno = String.Empty;
        public string tkn = String.Empty;
        public string Model = String.Empty;
        public string SerialNo = String.Empty;
        public string Data = String.Empty;

        /// <summary>
        /// Writes the reply as one XML element named name, on one line.
        /// </summary>
        public string toString(string name)
        {
            return new XElement(name, new XAttribute("ErrorCode", ErrorCode), new XAttribute("ErrorMsg", ErrorMsg),
                new XAttribute("txno", txno), new XAttribute("tkn", tkn), new XAttribute("Model", Model),
                new XAttribute("SerialNo", SerialNo), new XAttribute("Data", Data)).ToString(SaveOptions.DisableFormatting);
        }
    }
}
