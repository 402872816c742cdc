/*
 * Lets the user view and change the proxy settings held by a local service, reading them when the
 * form loads and posting new ones when OK is pressed. ProxySetup_Load calls ProxyInfoView_Request.
 * That method posts to the service's info address through HttpPost, maps the reply with
 * GetXmlResponseForProxyData, decrypts the stored password and fills the controls. button_OK_Click
 * checks the fields and encrypts the password through the native helper. It then hands everything
 * to UpdateProxySetupRequest, which posts an XML document and reads the status back through
 * GetProxyServerInfoData. Both requests take the service port from the application settings, and
 * every native helper call runs under Constants.g_oSync, the lock ProxyHttpClient also takes.
 */
using Networking;
using PrecisionManagementHelper;
using Strings;
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace PrecisionManagementApp
{
    public partial class ProxySetup : Form
    {
        /// <summary>
        /// Within this class only the status property reads or writes this field.
        /// </summary>
        private int m_ProxySetupStatus;

        private Label label_Option;
        private TextBox textBox_UserName;
        private ComboBox comboBox_Option;
        private Label label_UserName;
        private Label label_Password;
        private TextBox textBox_Password;
        private Button button_Ok;
        private Button button_Cancel;
        private Label label_IpAddress;
        private TextBox textBox_IpAddress;
        private Label label_PortNumber;
        private TextBox textBox_PortNumber;

        public ProxySetup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Encrypts a plain password. GetEncryptedDatabase is read only after this returns 0.
        /// </summary>
        [DllImport(@"PBManagementHelper.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int FormEncryptedDatabase(String cipherText);

        /// <summary>
        /// Returns a pointer to the ANSI ciphertext produced by FormEncryptedDatabase.
        /// </summary>
        [DllImport(@"PBManagementHelper.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetEncryptedDatabase();

        /// <summary>
        /// The same decryption pair ProxyHttpClient uses, called here to show the stored password
        /// in its box.
        /// </summary>
        [DllImport(@"PBManagementHelper.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int FormDecrptedDatabase(String cipherText);

        [DllImport(@"PBManagementHelper.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetDecrptedDatabase();

        private void ProxySetup_Paint(Object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Posts Parameters and returns the raw, untrimmed reply, or null when anything throws,
        /// logging nothing. Unlike ProxyHttpClient it sets no proxy or certificate, and it always
        /// waits up to 5 * 60 * 1000 = 300000 ms.
        /// </summary>
        private string HttpPost(string URI, string Parameters)
        {
            string HttpPost_Return = String.Empty;
            try
            {
                // UTF-8, the default encoding of XML, keeps accented and other wide characters as
                // typed.
                byte[] ByteArray = new UTF8Encoding().GetBytes(Parameters);
                HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(URI);

                objRequest.KeepAlive = false;
                objRequest.Timeout = 5 * 60 * 1000;
                objRequest.ReadWriteTimeout = 5 * 60 * 1000;

                objRequest.Method = Constants.g_clsPostMethod;
                objRequest.ContentType = Constants.g_clsContentType;
                // ContentLength counts bytes, not characters: "é" is one character but two UTF-8
                // bytes.
                objRequest.ContentLength = ByteArray.Length;

                Stream QueryStream = objRequest.GetRequestStream();
                QueryStream.Write(ByteArray, 0, ByteArray.Length);
                QueryStream.Close();

                HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse();

                // The reply is decoded with the system's ANSI code page, even though the body was
                // sent as UTF-8.
                StreamReader objDataStream = new StreamReader(objResponse.GetResponseStream(), Encoding.Default);

                HttpPost_Return = objDataStream.ReadToEnd();
                // Closing the response frees its connection: Mono keeps an unclosed one, and after two
                // the next request to the service waits for a free connection until it times out.
                objResponse.Close();
            }
            catch
            {
                // Null tells callers the request failed, and both callers treat it the same as an
                // empty reply.
                HttpPost_Return = null;
            }

            return HttpPost_Return;
        }

        /// <summary>
        /// Reads the status and message from a reply. A null or empty reply, or one without the
        /// expected root node, keeps the failure status. A reply that cannot be parsed yields null;
        /// UpdateProxySetupRequest then dereferences it, and its catch turns that into false.
        /// </summary>
        private ServerStatus GetProxyServerInfoData(string recieveXmlNode, String xmlstr)
        {
            ServerStatus clsPRequest = null;
            try
            {
                // Created before parsing, so an empty reply still returns the failure status
                // rather than null.
                clsPRequest = new ServerStatus();

                if (!string.IsNullOrEmpty(xmlstr))
                {
                    XmlDocument xmldoc = new XmlDocument();
                    // With no resolver, LoadXml fetches no external DTD or entity that the reply
                    // refers to.
                    xmldoc.XmlResolver = null;
                    xmldoc.LoadXml(xmlstr);

                    // Each child lookup appends a constant path to this one, so every field must
                    // sit under the recieveXmlNode element.
                    String xmlPath = Constants.g_clsXmlPathString + recieveXmlNode;

                    if (xmldoc.SelectSingleNode(xmlPath) != null)
                    {
                        // A missing status node leaves the failure status in place, so only a
                        // reply that names a status can succeed.
                        if (xmldoc.SelectSingleNode(xmlPath + Constants.g_clsXmlProxyReqErrorPathString) != null)
                        {
                            clsPRequest.Status = xmldoc.SelectSingleNode(xmlPath + Constants.g_clsXmlProxyReqErrorPathString).InnerText.TrimEnd();
                        }

                        if (xmldoc.SelectSingleNode(xmlPath + Constants.g_clsXmlErrorMessagePathString) != null)
                        {
                            clsPRequest.Message = xmldoc.SelectSingleNode(xmlPath + Constants.g_clsXmlErrorMessagePathString).InnerText.TrimEnd();
                        }
                    }
                    else
                    {
                        clsPRequest.Status = Constants.g_clsPasswordResetRequestFailed;
                    }
                }
            }
            catch
            {
                clsPRequest = null;
            }
            return clsPRequest;
        }

        /// <summary>
        /// Returns true only when the service's status equals
        /// Constants.g_clsPasswordResetRequested. A null or empty reply, a missing status or any
        /// exception gives false. button_OK_Click passes the encrypted password here, never the
        /// plain one.
        /// </summary>
        private bool UpdateProxySetupRequest(String clsProxyEnable, String clsUsername, String clsPassword, String clsIpAddress, String clsPort)
        {
            XElement clsProxyXelementDoc = null;

            int nServicePort = 0;

            bool ProxySetupUpdateRequest_Return = false;
            try
            {
                try
                {
                    // A missing or non-numeric setting falls back to port 2672.
                    nServicePort = int.Parse(ConfigurationManager.AppSettings[Constants.g_clsFileUploadLimit]);
                }
                catch
                {
                    nServicePort = 2672;
                }

                clsProxyXelementDoc = new XElement(Constants.g_clsProxyDocumentElementXmlString);

                // The document is one root element holding a single request element, whose five
                // attributes carry the option, user name, password, IP address and port.
                clsProxyXelementDoc.Add(new XElement(Constants.g_clsProxyRequestXmlString, new XAttribute(Constants.g_clsProxyNameXmlString, clsProxyEnable), new XAttribute(Constants.g_clsProxyUserNameXmlString, clsUsername), new XAttribute(Constants.g_clsProxyPasswordXmlString, clsPassword), new XAttribute(Constants.g_clsProxyIpAddressXmlString, clsIpAddress), new XAttribute(Constants.g_clsProxyPortXmlString, clsPort)));

                // The address splices the port number between constants: with the fallback it is
                // g_clsFileServerhttp + g_clsProductiveWebFolder + "2672" +
                // g_clsFileServerProxyServerSetup.
                String recieveXmlStr = HttpPost(Constants.g_clsFileServerhttp + Constants.g_clsProductiveWebFolder + nServicePort + Constants.g_clsFileServerProxyServerSetup, clsProxyXelementDoc.ToString());

                ServerStatus clsPRequest = GetProxyServerInfoData(Constants.g_clsProxyRequestXmlString, recieveXmlStr);

                // Equals is case-sensitive and needs an exact match with the status text after its
                // trailing whitespace was trimmed.
                if(clsPRequest.Status.Equals(Constants.g_clsPasswordResetRequested))
                {
                    ProxySetupUpdateRequest_Return = true;
                }
                else
                {
                    ProxySetupUpdateRequest_Return = false;
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, Constants.g_clsException + ex.Message);
                ProxySetupUpdateRequest_Return = false;
            }

            return ProxySetupUpdateRequest_Return;
        }

        /// <summary>
        /// A failed check shows a message and returns with the dialog still open. Once a request is
        /// sent or encryption fails, the dialog closes whatever the outcome.
        /// </summary>
        private void button_OK_Click(Object sender, EventArgs e)
        {
            string m_EncryptedPassword = String.Empty;

            // The selected option, or the box's text: the box is editable, and text typed into it
            // leaves no entry selected.
            String m_Proxy = comboBox_Option.SelectedIndex < 0 ? comboBox_Option.Text : comboBox_Option.Items[comboBox_Option.SelectedIndex].ToString();

            // Any value other than Constants.g_clsEnable, including typed text, takes the disable
            // path.
            if (m_Proxy.Equals(Constants.g_clsEnable))
            {
                String m_UserName = textBox_UserName.Text.Trim();
                String m_Password = textBox_Password.Text.Trim();

                String m_IpAddress = textBox_IpAddress.Text.Trim();
                String m_ProxyValue = textBox_PortNumber.Text.Trim();

                if (!string.IsNullOrEmpty(m_IpAddress))
                {
                    if (string.IsNullOrEmpty(m_ProxyValue))
                    {
                        MessageBox.Show(Constants.g_clsEnterProxyValue);

                        return;
                    }

                    if (m_IpAddress.Length > 32 || m_IpAddress.Length < 8)
                    {
                        MessageBox.Show(Constants.g_clsinvalidIpAddress);

                        return;
                    }

                    // A port of 6 to 8 characters passes here, then the 5-character check below
                    // refuses it with a different message.
                    if (m_ProxyValue.Length > 8)
                    {
                        MessageBox.Show(Constants.g_clsInvalidProxyValue);

                        return;
                    }
                }

                // The else branch runs only when the port is empty. A given IP address would
                // already have returned above, so both fields are empty there.
                if (!string.IsNullOrEmpty(m_ProxyValue))
                {
                    if (string.IsNullOrEmpty(m_IpAddress))
                    {
                        MessageBox.Show(Constants.g_clsEnterProxyIP);

                        return;
                    }

                    if (m_IpAddress.Length > 32 || m_IpAddress.Length < 8)
                    {
                        MessageBox.Show(Constants.g_clsinvalidIpAddress);

                        return;
                    }

                    // Five characters covers the largest port, 65535; the check below refuses
                    // numbers outside the port range.
                    if (m_ProxyValue.Length > 5)
                    {
                        MessageBox.Show(StringPool.GetString79());

                        return;
                    }

                    int nProxyPort;
                    // "0" and "70000" are refused; "+80" parses as 80 and is accepted, as is
                    // "8080".
                    if (!int.TryParse(m_ProxyValue, out nProxyPort) || nProxyPort < 1 || nProxyPort > 65535)
                    {
                        MessageBox.Show(Constants.g_clsInvalidProxyPort);

                        return;
                    }
                }
                else
                {
                    m_IpAddress = String.Empty;

                    m_ProxyValue = String.Empty;
                }

                if (!string.IsNullOrEmpty(m_UserName))
                {
                    if (string.IsNullOrEmpty(m_Password))
                    {
                        MessageBox.Show(Constants.g_clsEnterPassword);

                        return;
                    }

                    // Over 64 characters is refused; the password check follows only for a name
                    // that passes.
                    if (m_UserName.Length > 64)
                    {
                        MessageBox.Show(Constants.g_clsEnterValidUsername);

                        return;
                    }
                }
                else
                {
                    m_UserName = String.Empty;
                }

                // The checks mirror each other: a password with no user name is refused, so
                // credentials go out either both or neither.
                if (!string.IsNullOrEmpty(m_Password))
                {
                    if (string.IsNullOrEmpty(m_UserName))
                    {
                        MessageBox.Show(Constants.g_clsEnterUserName);

                        return;
                    }

                    // Only a return code of 0 yields ciphertext. Any other code fails like an
                    // exception from the native call, so an empty password is never sent.
                    try
                    {
                        // The lock keeps other code that takes Constants.g_oSync from calling into
                        // the helper between forming and reading the ciphertext.
                        lock (Constants.g_oSync)
                        {
                            if (FormEncryptedDatabase(m_Password) == 0)
                            {
                                m_EncryptedPassword = Marshal.PtrToStringAnsi(GetEncryptedDatabase());
                            }
                            else
                            {
                                throw new ExternalException(Constants.g_clsProxyConfigFailed);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, Constants.g_clsEncBioManageException + ex.Message);
                        m_EncryptedPassword = String.Empty;

                        MessageBox.Show(Constants.g_clsProxyConfigFailed);
                        // A failure of the native call closes the dialog without sending
                        // anything.
                        Close();
                        return;
                    }

                }
                else
                {
                    m_Password = String.Empty;
                }

                // The ciphertext is sent, not m_Password, and it is the empty string when no
                // password was typed.
                if (UpdateProxySetupRequest(m_Proxy, m_UserName, m_EncryptedPassword, m_IpAddress, m_ProxyValue))
                {
                    MessageBox.Show(Constants.g_clsProxyConfiguredSuccessfully);
                }
                else
                {
                    MessageBox.Show(Constants.g_clsProxyConfigFailed);
                }

                // The dialog closes after either message, so a failed update means reopening the
                // dialog.
                Close();
            }
            else
            {
                // Disabling sends Constants.g_clsZero_String for all four fields and ignores
                // whatever the text boxes hold.
                if (UpdateProxySetupRequest(m_Proxy, Constants.g_clsZero_String, Constants.g_clsZero_String, Constants.g_clsZero_String, Constants.g_clsZero_String))
                {
                    MessageBox.Show(Constants.g_clsProxyConfiguredSuccessfully);
                }
                else
                {
                    MessageBox.Show(Constants.g_clsProxyConfigFailed);
                }

                Close();
            }
        }

        /// <summary>
        /// Nothing in this class sets the value, so it stays 0 unless a caller writes it.
        /// </summary>
        public int status { get { return m_ProxySetupStatus; } set { this.m_ProxySetupStatus = value; } }

        private void button_Cancel_Click(Object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Setting SelectedIndex from code also raises this event, so the selection made during
        /// load enables or disables the boxes too. Disabled boxes keep their text.
        /// </summary>
        private void comboBox_Option_SelectedIndexChanged(Object sender, EventArgs e)
        {
            if(comboBox_Option.Items[comboBox_Option.SelectedIndex].ToString().Equals(Constants.g_clsEnable))
            {
                textBox_UserName.Enabled = true;
                textBox_Password.Enabled = true;
                textBox_IpAddress.Enabled = true;
                textBox_PortNumber.Enabled = true;
            }
            else
            {
                textBox_UserName.Enabled = false;
                textBox_Password.Enabled = false;
                textBox_IpAddress.Enabled = false;
                textBox_PortNumber.Enabled = false;
            }
        }

        /// <summary>
        /// Maps the reply nodes onto ProxySettings. It returns null when parsing throws.
        /// </summary>
        private ProxySettings GetXmlResponseForProxyData(String recieveXmlNode, String xmlstr)
        {
            ProxySettings clsProxyInfo = null;

            try
            {
                clsProxyInfo = new ProxySettings();

                if (!string.IsNullOrEmpty(xmlstr))
                {
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.XmlResolver = null;
                    xmldoc.LoadXml(xmlstr);

                    String xmlPath = Constants.g_clsXmlPathString + recieveXmlNode;

                    if (xmldoc.SelectSingleNode(xmlPath) != null)
                    {
                        // Each node is optional; an absent one leaves Username empty and the other
                        // properties null.
                        if (xmldoc.SelectSingleNode(xmlPath + StringPool.GetString85()) != null)
                        {
                            clsProxyInfo.Username = xmldoc.SelectSingleNode(xmlPath + StringPool.GetString85()).InnerText.TrimEnd();
                        }

                        if (xmldoc.SelectSingleNode(xmlPath + Constants.g_clsEnableFlag) != null)
                        {
                            clsProxyInfo.ProxyEnable = xmldoc.SelectSingleNode(xmlPath + Constants.g_clsEnableFlag).InnerText.TrimEnd();
                        }

                        if (xmldoc.SelectSingleNode(xmlPath + Constants.g_clsUsername) != null)
                        {
                            clsProxyInfo.ProxyUsername = xmldoc.SelectSingleNode(xmlPath + Constants.g_clsUsername).InnerText.TrimEnd();
                        }

                        if (xmldoc.SelectSingleNode(xmlPath + Constants.g_clsPassword) != null)
                        {
                            clsProxyInfo.Password = xmldoc.SelectSingleNode(xmlPath + Constants.g_clsPassword).InnerText.TrimEnd();
                        }

                        if (xmldoc.SelectSingleNode(xmlPath + Constants.g_clsIpAddress) != null)
                        {
                            clsProxyInfo.ProxyIpAddress = xmldoc.SelectSingleNode(xmlPath + Constants.g_clsIpAddress).InnerText.TrimEnd();
                        }

                        if (xmldoc.SelectSingleNode(xmlPath + Constants.g_clsPortValue) != null)
                        {
                            clsProxyInfo.Port = xmldoc.SelectSingleNode(xmlPath + Constants.g_clsPortValue).InnerText.TrimEnd();
                        }
                    }
                    else
                    {
                        // With no root node only Username is set. ProxyEnable stays null, so
                        // ProxyInfoView_Request returns false and the default option is selected.
                        clsProxyInfo.Username = Constants.g_clsMobileLogin;
                    }
                }
            }
            catch
            {
                clsProxyInfo = null;
            }
            return clsProxyInfo;
        }

        /// <summary>
        /// Loads the current settings into the controls. It returns false when the reply is missing
        /// or unusable, or when it has no enable value that names an option, so the caller can
        /// select a default.
        /// </summary>
        private bool ProxyInfoView_Request()
        {
            int nServicePort = 0;

            bool ProxyInfoView = false;

            try
            {
                try
                {
                    // Same port lookup and 2672 fallback as UpdateProxySetupRequest.
                    nServicePort = int.Parse(ConfigurationManager.AppSettings[Constants.g_clsFileUploadLimit]);
                }
                catch
                {
                    nServicePort = 2672;
                }

                // The info request sends Constants.g_clsZero_String as its body, to an address
                // built the same way as the setup address.
                String recieveXmlStr = HttpPost(Constants.g_clsFileServerhttp + Constants.g_clsProductiveWebFolder + nServicePort + Constants.g_clsFileServerProxyInfo, Constants.g_clsZero_String);

                ProxySettings clsLoginData = new ProxySettings();

                if (!string.IsNullOrEmpty(recieveXmlStr))
                {
                    clsLoginData = GetXmlResponseForProxyData(Constants.g_clsProxyRequestXmlString, recieveXmlStr);

                    if (clsLoginData != null)
                    {
                        ProxyInfoView = true;

                        // An enable value that names no option counts as none, so the caller
                        // selects the default option.
                        if (!string.IsNullOrEmpty(clsLoginData.ProxyEnable) && comboBox_Option.FindStringExact(clsLoginData.ProxyEnable) >= 0)
                        {
                            // Selecting here raises comboBox_Option_SelectedIndexChanged, which
                            // enables the text boxes when the option is Constants.g_clsEnable.
                            comboBox_Option.SelectedIndex = comboBox_Option.FindStringExact(clsLoginData.ProxyEnable);
                        }
                        else
                        {
                            ProxyInfoView = false;
                        }

                        // The boxes are filled even when the enable value was unusable;
                        // ProxySetup_Load then resets only the option, not the text.
                        if (!string.IsNullOrEmpty(clsLoginData.ProxyUsername))
                        {
                            textBox_UserName.Text = clsLoginData.ProxyUsername;
                        }

                        if (!string.IsNullOrEmpty(clsLoginData.Password))
                        {
                            String DecryptedPassword = string.Empty;

                            try
                            {
                                lock (Constants.g_oSync)
                                {
                                    // A non-zero code leaves the password box empty, as an
                                    // exception does, but only the exception is logged.
                                    if (FormDecrptedDatabase(clsLoginData.Password) == 0)
                                    {
                                        DecryptedPassword = Marshal.PtrToStringAnsi(GetDecrptedDatabase());
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteLog(LogMsgType.Warning, Logger.LOG_MGT_SERVICE_HEADER, Constants.g_clsDecryptException + ex.ToString());
                                DecryptedPassword = String.Empty;
                            }

                            textBox_Password.Text = DecryptedPassword.Trim();
                        }

                        if (!string.IsNullOrEmpty(clsLoginData.ProxyIpAddress))
                        {
                            textBox_IpAddress.Text = clsLoginData.ProxyIpAddress;
                        }

                        if (!string.IsNullOrEmpty(clsLoginData.Port))
                        {
                            textBox_PortNumber.Text = clsLoginData.Port;
                        }
                    }
                    else
                    {
                        ProxyInfoView = false;
                    }
                }
                else
                {
                    ProxyInfoView = false;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, Constants.g_clsException + ex.Message);
                ProxyInfoView = false;
            }

            return ProxyInfoView;
        }

        /// <summary>
        /// Runs once when the form loads, before the user can act. On a false result it selects the
        /// option matching Constants.g_clsOption; if none matches, FindStringExact returns -1 and
        /// nothing stays selected.
        /// </summary>
        private void ProxySetup_Load(Object sender, EventArgs e)
        {
            bool bProxyInfo = ProxyInfoView_Request();

            if (!bProxyInfo)
            {
                comboBox_Option.SelectedIndex = comboBox_Option.FindStringExact(Constants.g_clsOption);
            }
        }
    }
}
