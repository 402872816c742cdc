/*
 * Holds only constants for the management program, apart from one shared lock object; nothing here
 * runs. Several values are pieces that callers join: the service address is built from three
 * strings and a port, and reply paths from the XML path pieces, so editing one piece changes every
 * joined result.
 */
namespace PrecisionManagementHelper
{
    /// <summary>
    /// Constants of the management program: request types, device names, the local management
    /// service's address and XML, and the proxy dialog's texts.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// A single object for the whole process, suited to lock statements; this class never locks
        /// it itself.
        /// </summary>
        public static readonly object g_oSync = new object();

        public const string DOWNLOAD_FILE_REQUEST = "DOWNLOAD_FILE_REQUEST";
        public const string SEND_HTTP_REQUEST = "SEND_HTTP_REQUEST";

        public const string DEVICE_CSD200 = "CSD200";
        public const string DEVICE_PB300 = "PB300";
        public const string DEVICE_PB400 = "PB400";
        public const string DEVICE_PB510 = "PB510";
        public const string DEVICE_DEFAULT = "DEFAULT";

        /// <summary>
        /// Method and content type for a request whose body is XML text.
        /// </summary>
        public const string g_clsPostMethod = "POST";
        public const string g_clsContentType = "text/xml";
        /// <summary>
        /// The public certificate of the HTTPS server, under the program's folder.
        /// </summary>
        public const string g_clsServerCertificatePath = "server.crt";

        /// <summary>
        /// The local management service: g_clsFileServerhttp + g_clsProductiveWebFolder + the port
        /// (App.config key g_clsFileUploadLimit) + the path.
        /// </summary>
        public const string g_clsFileServerhttp = "http://";
        public const string g_clsProductiveWebFolder = "localhost:";
        public const string g_clsFileUploadLimit = "FileUploadLimit";
        public const string g_clsFileServerProxyServerSetup = "/ProxySetup";
        public const string g_clsFileServerProxyInfo = "/ProxyInfo";

        /// <summary>
        /// The service's XML: the request is one ProxyRequest element with the settings as
        /// attributes inside ProxyDocument; the replies hold child elements under
        /// /ProxyDocument/ProxyRequest.
        /// </summary>
        public const string g_clsProxyDocumentElementXmlString = "ProxyDocument";
        public const string g_clsProxyRequestXmlString = "ProxyRequest";
        /// <summary>
        /// The attribute carrying the on/off setting is named ProxyEnable, the same word that the
        /// reply path g_clsEnableFlag selects.
        /// </summary>
        public const string g_clsProxyNameXmlString = "ProxyEnable";
        public const string g_clsProxyUserNameXmlString = "Username";
        public const string g_clsProxyPasswordXmlString = "Password";
        public const string g_clsProxyIpAddressXmlString = "IpAddress";
        public const string g_clsProxyPortXmlString = "Port";
        /// <summary>
        /// Joined as g_clsXmlPathString + g_clsProxyRequestXmlString + a leaf, "/ProxyDocument/" +
        /// "ProxyRequest" + "/Status" gives /ProxyDocument/ProxyRequest/Status. The trailing slash
        /// here and the leading slash on each leaf mean no separator has to be added.
        /// </summary>
        public const string g_clsXmlPathString = "/ProxyDocument/";
        public const string g_clsXmlProxyReqErrorPathString = "/Status";
        public const string g_clsXmlErrorMessagePathString = "/Message";
        public const string g_clsEnableFlag = "/ProxyEnable";
        public const string g_clsUsername = "/Username";
        public const string g_clsPassword = "/Password";
        public const string g_clsIpAddress = "/IpAddress";
        public const string g_clsPortValue = "/Port";
        public const string g_clsPasswordResetRequested = "Success";
        public const string g_clsPasswordResetRequestFailed = "Failed";
        public const string g_clsMobileLogin = "MobileLogin";
        /// <summary>
        /// The one-character text "0"; the test fixture posts this same body to the info path.
        /// </summary>
        public const string g_clsZero_String = "0";

        /// <summary>
        /// The proxy dialog's combo box items.
        /// </summary>
        public const string g_clsEnable = "Enable";
        /// <summary>
        /// With g_clsEnable, the second of the two combo box items; its name differs from its
        /// value, Disable.
        /// </summary>
        public const string g_clsOption = "Disable";

        /// <summary>
        /// The limits in these messages exist only as text here, and no check in this class applies
        /// them: 8 to 32 characters for the IP address, 1 to 65535 for the port, and at most 64
        /// characters for the user name.
        /// </summary>
        public const string g_clsEnterProxyValue = "Enter the proxy port.";
        public const string g_clsEnterProxyIP = "Enter the proxy IP address.";
        public const string g_clsinvalidIpAddress = "The IP address must be 8 to 32 characters long.";
        public const string g_clsInvalidProxyValue = "The proxy port is too long.";
        public const string g_clsInvalidProxyPort = "The proxy port must be a number from 1 to 65535.";
        public const string g_clsEnterPassword = "Enter the password.";
        public const string g_clsEnterUserName = "Enter the user name.";
        public const string g_clsEnterValidUsername = "The user name must be at most 64 characters long.";
        public const string g_clsProxyConfiguredSuccessfully = "The proxy settings were saved.";
        public const string g_clsProxyConfigFailed = "The proxy settings could not be saved.";

        /// <summary>
        /// Texts ending in ": " are prefixes, so a detail such as an exception message can follow
        /// directly.
        /// </summary>
        public const string g_clsConnectionRequest = "Sending the HTTPS request.";
        public const string g_clsNoOnlineConnection = "No network connection.";
        public const string g_clsWebrequestException = "Exception in the HTTPS request: ";
        public const string g_clsDecryptException = "Exception while decrypting the proxy password: ";
        public const string g_clsEncBioManageException = "Exception while encrypting the proxy password: ";
        public const string g_clsException = "Exception: ";
    }
}
