/*
 * Writes one reply as a single Response element, with ErrorCode, ReqType and Responsexml as
 * attributes, on one unformatted line; the names come from XMLConstants, so an instance of it must
 * have been constructed first.
 */
using System;
using System.Xml.Linq;

namespace PrecisionManagementHelper
{
    /// <summary>
    /// One reply: a single element whose names come from XMLConstants.
    /// </summary>
    public class OutputParam
    {
        public string ErrorCode = String.Empty;
        public string ReqType = String.Empty;
        public string Responsexml = String.Empty;

        public string toString()
        {
            return new XElement(XMLConstants.RESPONSE, new XAttribute(XMLConstants.ERROR_CODE, ErrorCode),
                new XAttribute(XMLConstants.REQ_TYPE, ReqType), new XAttribute(XMLConstants.RESPONSE_XML, Responsexml)).ToString(SaveOptions.DisableFormatting);
        }
    }
}
