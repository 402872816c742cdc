/*
 * Sends one POST over a certificate-checked connection and returns the reply body, choosing how to
 * reach the server from the proxy fields of an InputParm. SendSecureRequest first asks
 * IsInternetConnected. It then works out the timeout, loads a certificate file that sits next to
 * the application, picks a proxy and its credentials, writes the ASCII body and reads the whole
 * reply. A stored proxy password is turned into plain text by two native helper calls made under
 * Constants.g_oSync, the same lock ProxySetup takes around its own helper calls. Every exception
 * is logged, and the caller then gets an empty string.
 */
using PrecisionManagementApp;
using PrecisionManagementHelper;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Networking
{
    sealed class ProxyHttpClient
    {
        /// <summary>
        /// Takes the stored proxy password. GetDecrptedDatabase is read only after this returns 0.
        /// </summary>
        [DllImport(@"PBManagementHelper.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int FormDecrptedDatabase(String cipherText);

        /// <summary>
        /// Returns a pointer to ANSI text, which Marshal.PtrToStringAnsi copies into a managed
        /// string.
        /// </summary>
        [DllImport(@"PBManagementHelper.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetDecrptedDatabase();

        /// <summary>
        /// sTimeout is in minutes. The result is the trimmed reply body, or an empty string when
        /// there is no connection or any step throws; no exception leaves the method.
        /// </summary>
        public static string SendSecureRequest(string sParameter, string sURL, string sTimeout, InputParm clsInputParm)
        {
            string sReturn = String.Empty;
            try
            {
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, Constants.g_clsConnectionRequest);

                if (IsInternetConnected())
                {
                    int nTimeoutMiliSeconds = 0;
                    if (String.IsNullOrEmpty(sTimeout))
                    {
                        nTimeoutMiliSeconds = 5 * 60 * 1000;
                    }
                    else
                    {
                        // A non-numeric sTimeout throws here, so the outer catch logs it and no
                        // request is sent.
                        int nTimeout = int.Parse(sTimeout);
                        if (nTimeout > 0)
                        {
                            // Minutes become milliseconds: "3" gives 3 * 60 * 1000 = 180000, while
                            // an empty, zero or negative value gives 300000, which is five
                            // minutes.
                            nTimeoutMiliSeconds = nTimeout * 60 * 1000;
                        }
                        else
                        {
                            nTimeoutMiliSeconds = 5 * 60 * 1000;
                        }
                    }

                    string codeBase = AppDomain.CurrentDomain.BaseDirectory + Constants.g_clsServerCertificatePath;

                    ASCIIEncoding encoding = new ASCIIEncoding();
                    // ASCIIEncoding writes '?' for each character outside 0–127, so the body
                    // always reaches the server as 7-bit text.
                    byte[] data = encoding.GetBytes(sParameter);

                    // One certificate object serves twice: it is sent as the client certificate,
                    // and its hash is what the validation callback compares against.
                    X509Certificate certificate = X509Certificate.CreateFromCertFile(codeBase);

                    HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(sURL);
                    // A server certificate passes when the platform reports no policy error.
                    // Otherwise it passes only when its hash string equals that of the certificate
                    // file, so a server presenting that same certificate is accepted even with
                    // chain or name errors.
                    objRequest.ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None || (cert != null && cert.GetCertHashString() == certificate.GetCertHashString());

                    string proxyEnable = clsInputParm.ProxyEnable;

                    // Only a ProxyEnable equal to Constants.g_clsEnable uses the configured
                    // fields. An empty or any other value falls to the system proxy with the
                    // process's default credentials.
                    if (!String.IsNullOrEmpty(proxyEnable))
                    {
                        if(proxyEnable.Equals(Constants.g_clsEnable))
                        {
                            String proxyUsername = clsInputParm.ProxyUsername;

                            String proxyUserPassword = clsInputParm.ProxyPassword;

                            String ipAddress = clsInputParm.ProxyIpAddress;

                            String proxyPassword = String.Empty;

                            IWebProxy proxyOject = null;

                            if (!String.IsNullOrEmpty(ipAddress))
                            {
                                String port = clsInputParm.ProxyPort;
                                // 3128 is used when ProxyPort is empty or not an integer: "8080"
                                // gives 8080, "abc" gives 3128.
                                int iPort = 3128;

                                int tmpportv;
                                if (!String.IsNullOrEmpty(port) && int.TryParse(port, out tmpportv))
                                {
                                    iPort = tmpportv;
                                }
                                proxyOject = new WebProxy(ipAddress, iPort);
                            }
                            else
                            {
                                // With no IP address the system proxy is used, but a configured
                                // user name below still supplies its credentials.
                                proxyOject = WebRequest.GetSystemWebProxy();
                            }
                            
                            // Without a user name any stored password is ignored and default
                            // credentials are used.
                            if (string.IsNullOrEmpty(proxyUsername))
                            {
                                proxyOject.Credentials = CredentialCache.DefaultCredentials;
                            }
                            else
                            {
                                if (String.IsNullOrEmpty(proxyUserPassword))
                                {
                                    proxyPassword = String.Empty;
                                }
                                else
                                {
                                    try
                                    {
                                        // Forming and reading happen under the shared lock, so no
                                        // other code that takes Constants.g_oSync can call into
                                        // the helper between the two calls.
                                        lock (Constants.g_oSync)
                                        {
                                            // A non-zero code leaves proxyPassword empty without
                                            // logging anything.
                                            if (FormDecrptedDatabase(proxyUserPassword) == 0)
                                            {
                                                proxyPassword = Marshal.PtrToStringAnsi(GetDecrptedDatabase());
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.WriteLog(LogMsgType.Warning, Logger.LOG_MGT_SERVICE_HEADER, Constants.g_clsDecryptException + ex.ToString());
                                        proxyPassword = String.Empty;
                                    }
                                }
                                // An empty password is still paired with the user name.
                                proxyOject.Credentials = new NetworkCredential(proxyUsername, proxyPassword);
                            }
                            objRequest.Proxy = proxyOject;
                        }
                        else
                        {
                            IWebProxy proxyOject = WebRequest.GetSystemWebProxy();
                            proxyOject.Credentials = CredentialCache.DefaultCredentials;
                            objRequest.Proxy = proxyOject;
                        }
                    }
                    else
                    {
                        IWebProxy proxyOject = WebRequest.GetSystemWebProxy();
                        proxyOject.Credentials = CredentialCache.DefaultCredentials;
                        objRequest.Proxy = proxyOject;
                    }

                    objRequest.ClientCertificates.Add(certificate);

                    // The connection closes after this one exchange.
                    objRequest.KeepAlive = false;
                    // Timeout bounds GetRequestStream and GetResponse; ReadWriteTimeout bounds
                    // each write to and read from the streams.
                    objRequest.Timeout = nTimeoutMiliSeconds;
                    objRequest.ReadWriteTimeout = nTimeoutMiliSeconds;

                    objRequest.Method = Constants.g_clsPostMethod;
                    objRequest.ContentType = Constants.g_clsContentType;
                    // ContentLength must be set before GetRequestStream. With ASCII, one byte per
                    // character, it equals sParameter.Length.
                    objRequest.ContentLength = data.Length;

                    Stream QueryStream = objRequest.GetRequestStream();
                    QueryStream.Write(data, 0, data.Length);
                    QueryStream.Close();

                    HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse();

                    // The reply is decoded with the system's ANSI code page, not ASCII.
                    StreamReader objDataStream = new StreamReader(objResponse.GetResponseStream(), Encoding.Default);

                    sReturn = objDataStream.ReadToEnd().TrimEnd();
                    objResponse.Close();
                }
                else
                {
                    Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, Constants.g_clsNoOnlineConnection);
                }

            }

            catch (Exception ex)
            {
                Logger.WriteLog(LogMsgType.Warning, Logger.LOG_MGT_SERVICE_HEADER, Constants.g_clsWebrequestException + ex.ToString());
            }
            return sReturn.TrimEnd();
        }

        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int description, int reservedValue);

        /// <summary>
        /// Reports only whether the system sees any connection. The connection-type flags in
        /// connDesc are discarded and no server is contacted.
        /// </summary>
        public static bool IsInternetConnected()
        {
            int connDesc;
            return InternetGetConnectedState(out connDesc, 0);
        }
    }
}
