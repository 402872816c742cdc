/*
 * Runs the application as a hidden form with a tray icon and serves requests over TCP on the
 * loopback address. The constructor reads the port and log setting from app settings. The load
 * handler shows the tray icon and starts a listener thread that hands each accepted connection to
 * SocketWaitThread on its own thread. SocketWaitThread then opens DownLoadGUI, relays an HTTP
 * request through ProxyHttpClient using the native DLL codec, shows a device message in the tray
 * balloon, or replies with a default code. Work on controls goes to the UI thread through Invoke.
 */
using Networking;
using Strings;
using System;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Configuration;
using System.Runtime.InteropServices;
using PrecisionManagementHelper;
using System.Net.Sockets;
using System.IO;
using System.Net;
using System.Threading;

namespace PrecisionManagementApp
{
    /// <summary>
    /// Main class of the PB Management Application.
    /// This class inherits Form class.
    /// </summary>
    public class PreMgtApp : Form
    {
        //Decalre varible.
        private static int portvalue;
        /// <summary>
        /// Read from app settings in ReadFromConfig and passed to Logger.readRegistry. Both it and
        /// portvalue are static, so they hold one value for the whole process.
        /// </summary>
        public static int logstatus;
        private IContainer components;
        private NotifyIcon notifyIcon;

        //Declare external Dlls.
        [DllImport("PBManagementHelper.dll", EntryPoint = "FormLegendEncoding")]
        private static extern int FormLegendEncoding(StringBuilder result, string value);

        /// <summary>
        /// Both native functions fill the caller-sized StringBuilder. encodedString and
        /// decodedString take a return of 0 as success and return an empty string otherwise.
        /// </summary>
        [DllImport("PBManagementHelper.dll", EntryPoint = "FormLegendDecoding")]
        private static extern int FormLegendDecoding(StringBuilder result, string value);

        /// <summary>
        /// Trims the working set of the process whose handle is given; FreeMemory calls it for the
        /// current process after every connection.
        /// </summary>
        [DllImport("psapi.dll", EntryPoint = "EmptyWorkingSet")]
        static extern int EmptyWorkingSet(IntPtr pointer);

        /// <summary>
        /// Trim the working set of the current process.
        /// </summary>
        private void FreeMemory()
        {
            EmptyWorkingSet(Process.GetCurrentProcess().Handle);
        }

        /// <summary>
        /// Constructor for the application.
        /// </summary>
        public PreMgtApp()
        {
            //Read from app config file.
            ReadFromConfig();

            //Read the registry keys.
            Logger.readRegistry(logstatus);
            // The order matters: ReadFromConfig sets logstatus before readRegistry reads it, and
            // portvalue must be set before the load handler starts the listener.
            InitializeComponent();
        }

        /// <summary>
        /// Read from the application configuration file.
        /// </summary>
        private void ReadFromConfig()
        {
            // int.Parse throws on a missing or non-numeric setting, and the exception leaves the
            // constructor, so the form is never created.
            portvalue = int.Parse(ConfigurationManager.AppSettings[StringPool.GetString25()]);
            logstatus = int.Parse(ConfigurationManager.AppSettings[StringPool.GetString26()]);
        }

        /// <summary>
        /// Builds a new TrayContextMenu on every call, so the icon's menu and its ProxySetup
        /// reference are replaced each time. The balloon appears only when message is non-empty,
        /// with a timeout of 2000 ms.
        /// </summary>
        private void miniNotificationIcon(string message)
        {
            try
            {
                //Load the notification icon.
                this.notifyIcon.Visible = true;
                this.notifyIcon.Text = StringPool.GetString27();
                this.notifyIcon.BalloonTipTitle = StringPool.GetString27();

                //Load the context menu strip.
                TrayContextMenu settings = new TrayContextMenu();
                this.notifyIcon.ContextMenuStrip = settings.BuildTrayMenu();

                //Notify message.
                if (!string.IsNullOrEmpty(message))
                {
                    this.notifyIcon.BalloonTipText = message;
                    this.notifyIcon.ShowBalloonTip(2000);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Runs on its own thread, started from the load handler, and stays in the accept loop
        /// while accepts succeed. If Bind or Listen throws, for example when the port is taken, the
        /// error goes to the event log and no requests are served, while the tray icon stays up.
        /// Threads made with new Thread are foreground threads, so this one and each handler keep
        /// the process alive.
        /// </summary>
        private void startSocketConnection()
        {
            try
            {
                //Create a socket object.
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                //Create a end point.
                IPEndPoint end_point = new IPEndPoint(IPAddress.Loopback, portvalue);

                //Bind the socket.
                socket.Bind(end_point);

                //Start listening with a backlog of 10.
                socket.Listen(10);

                while (true)
                {
                    //Accept the client connection.
                    Socket client_socket = socket.Accept();

                    //Spawn a new thread.
                    Thread socket_wait_thread = new Thread(() =>
                    SocketWaitThread(client_socket));
                    socket_wait_thread.Start();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteEventLog(ex.ToString());

            }
        }

        /// <summary>
        /// Serves one connection: it reads the whole request text, picks a branch by its content,
        /// writes one reply line and closes the socket. An exception anywhere skips the reply and
        /// is logged, and the finally block still closes the socket.
        /// </summary>
        private void SocketWaitThread(Socket socket)
        {
            //Each connection has its own request and reply: connections run on threads of their own.
            InputParm parminput = null;
            OutputParam paramoutput = null;

            string recv_string = string.Empty;
            string recv_string_data = string.Empty;
            string device = string.Empty;
            string reply = string.Empty;
            StreamWriter sw = null;
            StreamReader sr = null;
            char[] chararray = null;

            try
            {
                if (socket.Connected)
                {
                    Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString28());
                    NetworkStream stream = new NetworkStream(socket);

                    //Get the stream writer.
                    sw = new StreamWriter(stream);
                    sr = new StreamReader(stream);

                    Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString29());

                    // chararray is still null here, so this always allocates a buffer of
                    // ReceiveBufferSize characters.
                    if (chararray == null || chararray.Length < socket.ReceiveBufferSize)
                    {
                        chararray = new char[socket.ReceiveBufferSize];
                    }

                    int index = sr.Read(chararray, 0, chararray.Length);
                    recv_string = new string(chararray, 0, index);
                    // Null characters become spaces so later checks work on ordinary text;
                    // trailing ones are removed by the TrimEnd after the loop.
                    recv_string_data = recv_string.Replace('\0', ' ');
                    Array.Clear(chararray, 0, chararray.Length);

                    //While a read fills the buffer, or an XML request has not reached its closing '>' (a long
                    //request arrives in several reads), continue to receive the remaining data.
                    while (index == chararray.Length || (index > 0 && recv_string_data.TrimStart().StartsWith("<") && !recv_string_data.TrimEnd().EndsWith(">")))
                    {
                        if (chararray == null)
                        {
                            chararray = new char[socket.ReceiveBufferSize];
                        }
                        // Each further read is appended. For example, with an 8192-char buffer, a
                        // 20000-char request read as 8192, 8192 and 3616 stops after the short
                        // read. If a request exactly fills the buffer, the next Read waits for
                        // more data or for the client to close; closing returns 0 and ends the
                        // loop.
                        index = sr.Read(chararray, 0, chararray.Length);
                        recv_string = new string(chararray, 0, index);
                        recv_string = recv_string.Replace('\0', ' ');
                        recv_string_data += recv_string;
                        Array.Clear(chararray, 0, chararray.Length);
                    }
                    recv_string_data = recv_string_data.TrimEnd();

                    if (chararray != null)
                    {
                        Array.Clear(chararray, 0, chararray.Length);
                    }

                    new XMLConstants();
                    parminput = new InputParm();

                    // Text containing the marker from GetString30 is parsed into parminput. Any
                    // other text leaves parminput unparsed and sets device from its first up to 9
                    // characters, so a 5-character message is used whole.
                    if (recv_string_data.Contains(StringPool.GetString30()))
                    {
                        Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString31());

                        //Copy the point data to Input from data received.
                        parminput.parseString(recv_string_data);
                    }
                    else
                    {
                        Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString32());
                        device = recv_string_data.Substring(0, Math.Min(9, recv_string_data.Length));
                    }

                    // A download request opens the dialog and replies with the code from
                    // GetString34 without waiting for the download itself.
                    if (parminput.RequestType.Equals(Constants.DOWNLOAD_FILE_REQUEST, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString33());

                        //Launch the download GUI form.
                        LaunchDownLoadForm(parminput.Downloadlink);

                        //Output
                        paramoutput = new OutputParam();
                        paramoutput.ErrorCode = StringPool.GetString34();
                    }
                    else if (parminput.RequestType.Equals(Constants.SEND_HTTP_REQUEST, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString35());

                        // Without a body or a target URL no HTTP request is sent, and the reply
                        // carries only the GetString34 code.
                        if (string.IsNullOrEmpty(parminput.Requestxml) ||
                            string.IsNullOrEmpty(parminput.Requesturl))
                        {
                            Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString36());

                            //Output
                            paramoutput = new OutputParam();
                            paramoutput.ErrorCode = StringPool.GetString34();
                        }
                        else
                        {
                            Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString37());

                            //Output
                            paramoutput = new OutputParam();

                            // The request body is decoded through the native DLL first. The
                            // timeout and the whole parsed input also go to ProxyHttpClient.
                            string response = ProxyHttpClient.SendSecureRequest(decodedString(parminput.Requestxml),
                                                                                parminput.Requesturl,
                                                                                parminput.Requesttimeout,
                                                                                parminput);
                            if (string.IsNullOrEmpty(response))
                            {

                                Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString38());

                                //Output
                                paramoutput.ReqType = parminput.RequestType;
                                paramoutput.Responsexml = StringPool.GetString39();
                            }
                            else
                            {
                                Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString40());

                                //Output
                                paramoutput.ReqType = parminput.RequestType;
                                // The response is encoded through the native DLL before it is sent
                                // back. If encoding fails, Responsexml is an empty string.
                                paramoutput.Responsexml = encodedString(response);
                            }
                        }
                    }
                    else if (device.Contains(Constants.DEVICE_CSD200) ||
                             device.Contains(Constants.DEVICE_PB300) ||
                             device.Contains(Constants.DEVICE_PB400) ||
                             device.Contains(Constants.DEVICE_PB510) ||
                             device.Contains(Constants.DEVICE_DEFAULT))
                    {

                        // Reached only for text without the request marker whose first 9
                        // characters contain one of the device markers. The whole received text
                        // becomes the balloon message.
                        Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString41());

                        //Show the received status in the tray notification, on the thread that owns the
                        //icon: Mono paints a balloon only on the thread that created it.
                        this.Invoke(new Action(() => miniNotificationIcon(recv_string_data)));

                        //Output
                        paramoutput = new OutputParam();
                        paramoutput.ErrorCode = StringPool.GetString34();
                    }
                    else
                    {
                        Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString42());

                        //Output
                        paramoutput = new OutputParam();
                        paramoutput.ErrorCode = StringPool.GetString34();
                    }

                    if (paramoutput != null)
                    {
                        reply = paramoutput.toString();
                    }

                    //Write the output to the socket client.
                    sw.WriteLine(reply);
                    sw.Flush();

                    // The NetworkStream does not own the socket, so closing the writer closes the
                    // stream only; the finally block closes the socket itself.
                    if (sw != null)
                    {
                        sw.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, StringPool.GetString43() + ex.ToString());
            }
            finally
            {
                parminput = null;
                paramoutput = null;
                // Runs for every connection, failed or not: the process working set is trimmed and
                // the socket is closed.
                FreeMemory();
                device = string.Empty;
                recv_string_data = string.Empty;
                recv_string = string.Empty;
                socket.Close();

            }
        }

        /// <summary>
        /// Constructs the dialog on this connection thread and shows it from a second thread
        /// through the form's UI thread. It then holds this thread for 1000 ms, so the reply goes
        /// out at least a second after the request.
        /// </summary>
        private void LaunchDownLoadForm(string url)
        {
            try
            {
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, StringPool.GetString44());

                DownLoadGUI downloadObj = new DownLoadGUI(url);
                Thread thread = new Thread(() => DisplayDownloadForm(downloadObj));
                thread.Start();
                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, StringPool.GetString45() + ex.ToString());
            }
        }

        /// <summary>
        /// Invoke blocks this helper thread until the modal dialog closes. The modal loop on the UI
        /// thread keeps pumping messages, so Invoke calls from other threads still run meanwhile.
        /// </summary>
        private void DisplayDownloadForm(DownLoadGUI obj)
        {
            try
            {
                //Open the dialog on the UI thread.
                this.Invoke(new Action(() => obj.ShowDialog()));
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, ex.ToString());
            }
        }

        private void PreMgtApp_Load(object sender, EventArgs e)
        {
            try
            {
                Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString46());

                // Minimizing, leaving the taskbar and Hide keep the main form invisible, so the
                // tray icon is its only visible part.
                this.WindowState = FormWindowState.Minimized;
                this.ShowInTaskbar = false;

                //Open the systray notification icon.
                miniNotificationIcon(StringPool.GetString39());

                Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString47());

                //Start the socket communication
                new Thread(() => startSocketConnection()).Start();

                this.Hide();

                Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString48());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Capacity is twice the input length plus 25, so a 100-char input gives 225 characters for
        /// the native function to fill. encodedString and decodedString lock on what
        /// StringPool.GetString49 returns, and exclude each other only if that call yields the same
        /// object each time.
        /// </summary>
        private string encodedString(string encode)
        {
            //Declare string.
            string encoderesult = string.Empty;

            try
            {
                lock (StringPool.GetString49())
                {
                    //Decalre an unmanaged variable.
                    StringBuilder result = new StringBuilder((encode.Length * 2) + 25);

                    //Call the DLL function.
                    if (FormLegendEncoding(result, encode) == 0)
                    {
                        encoderesult = result.ToString();
                    }

                    result.Length = 0;
                    result = null;

                }
            }
            catch (Exception ex)
            {
                //Log into file
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_SERVICE_HEADER, StringPool.GetString50() + ex.ToString());

                encoderesult = string.Empty;
            }

            //Return the value.
            return encoderesult;
        }

        /// <summary>
        /// Capacity equals the input length, so a 100-char encoded input leaves room for 100
        /// characters. A null input throws inside the try, and the method returns an empty string.
        /// </summary>
        private string decodedString(string decode)
        {
            //Declare string.
            string decoderesult = string.Empty;

            try
            {
                lock (StringPool.GetString49())
                {
                    //Decalre an unmanaged variable.
                    StringBuilder result = new StringBuilder((decode.Length));

                    //Call the DLL function.
                    if (FormLegendDecoding(result, decode) == 0)
                    {
                        decoderesult = result.ToString();
                    }

                    result.Length = 0;
                    result = null;

                }
            }
            catch (Exception ex)
            {
                //Log into file
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_SERVICE_HEADER, StringPool.GetString51() + ex.ToString());

                decoderesult = string.Empty;
            }

            return decoderesult;
        }

        /// <summary>
        /// To catch the tray notification doubleclick event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// The notifyIcon was created with the components container, so disposing it here also
        /// removes the tray icon.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PreMgtApp));
            this.notifyIcon = new NotifyIcon(this.components);
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.Icon = ((Icon)(resources.GetObject(StringPool.GetString52())));
            this.notifyIcon.Text = StringPool.GetString53();
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseDoubleClick += new MouseEventHandler(this.notifyIcon_MouseDoubleClick);
            // 
            // PreMgtApp
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(379, 322);
            this.Icon = ((Icon)(resources.GetObject(StringPool.GetString21())));
            this.Margin = new Padding(4);
            this.Name = StringPool.GetString54();
            this.ShowInTaskbar = false;
            this.Text = StringPool.GetString27();
            this.Load += new EventHandler(this.PreMgtApp_Load);
            this.ResumeLayout(false);
        }
    }//End class.
}//End namespace.
