/*
 * Reads one request into public fields. parseString parses the string as a single XML element and
 * copies ten of its attributes. Each attribute name comes from a static field of XMLConstants, so
 * an XMLConstants instance must have been constructed first; until then those names are null. The
 * root element's own name is never checked.
 */
using System;
using System.Xml.Linq;

namespace PrecisionManagementHelper
{
    /// <summary>
    /// One XML request: a single element whose attributes are named by XMLConstants.
    /// </summary>
    public class InputParm
    {
        public string RequestType = String.Empty;
        public string Downloadlink = String.Empty;
        public string Requestxml = String.Empty;
        public string Requesturl = String.Empty;
        public string Requesttimeout = String.Empty;
        public string ProxyEnable = String.Empty;
        public string ProxyUsername = String.Empty;
        public string ProxyPassword = String.Empty;
        public string ProxyIpAddress = String.Empty;
        public string ProxyPort = String.Empty;

        public void parseString(string request)
        {
            XElement element = XElement.Parse(request);
            RequestType = Attribute(element, XMLConstants.REQUEST_TYPE);
            Downloadlink = Attribute(element, XMLConstants.DOWNLOAD_LINK);
            Requestxml = Attribute(element, XMLConstants.REQUEST_XML);
            Requesturl = Attribute(element, XMLConstants.REQUEST_URL);
            Requesttimeout = Attribute(element, XMLConstants.REQUEST_TIMEOUT);
            ProxyEnable = Attribute(element, XMLConstants.PROXY_ENABLE);
            ProxyUsername = Attribute(element, XMLConstants.PROXY_USERNAME);
            ProxyPassword = Attribute(element, XMLConstants.PROXY_PASSWORD);
            ProxyIpAddress = Attribute(element, XMLConstants.PROXY_IPADDRESS);
            ProxyPort = Attribute(element, XMLConstants.PROXY_PORT);
        }

        /// <summary>
        /// Returns the attribute's value, or an empty string when the element lacks it, so every
        /// field stays non-null; e.g. a request without Requesturl leaves Requesturl as "".
        /// </summary>
        private static string Attribute(XElement element, string name)
        {
            return (string)element.Attribute(name) ?? String.Empty;
        }
    }
}
