/*
 * Holds the XML names shared by request parsing and reply writing in static fields. These fields
 * stay null until the first instance is constructed, and constructing again only rewrites the same
 * values.
 */
namespace PrecisionManagementHelper
{
    /// <summary>
    /// The attribute names of a request (read by InputParm.parseString) and the element and
    /// attribute names of a reply (written by OutputParam.toString); set by the constructor.
    /// </summary>
    public class XMLConstants
    {
        /// <summary>
        /// The first ten names are attributes read from a request; the last four are the reply's
        /// element name and its three attributes.
        /// </summary>
        public static string REQUEST_TYPE;
        public static string DOWNLOAD_LINK;
        public static string REQUEST_XML;
        public static string REQUEST_URL;
        public static string REQUEST_TIMEOUT;
        public static string PROXY_ENABLE;
        public static string PROXY_USERNAME;
        public static string PROXY_PASSWORD;
        public static string PROXY_IPADDRESS;
        public static string PROXY_PORT;
        public static string RESPONSE;
        public static string ERROR_CODE;
        public static string REQ_TYPE;
        public static string RESPONSE_XML;

        /// <summary>
        /// The names are assigned to statics from an instance constructor, so they exist only once
        /// some code has run new XMLConstants().
        /// </summary>
        public XMLConstants()
        {
            REQUEST_TYPE = "RequestType";
            DOWNLOAD_LINK = "Downloadlink";
            REQUEST_XML = "Requestxml";
            REQUEST_URL = "Requesturl";
            REQUEST_TIMEOUT = "Requesttimeout";
            PROXY_ENABLE = "ProxyEnable";
            PROXY_USERNAME = "ProxyUsername";
            PROXY_PASSWORD = "ProxyPassword";
            PROXY_IPADDRESS = "ProxyIpAddress";
            PROXY_PORT = "ProxyPort";
            RESPONSE = "Response";
            ERROR_CODE = "ErrorCode";
            REQ_TYPE = "ReqType";
            RESPONSE_XML = "Responsexml";
        }
    }
}
