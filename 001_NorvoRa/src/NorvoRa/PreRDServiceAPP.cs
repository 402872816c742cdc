/*
 * Runs a hidden Windows Forms window that, in tray mode, shows a tray icon and starts a thread
 * listening for TCP connections on the loopback address. Each accepted connection gets its own
 * thread, which reads the request text, parses and validates it into an InputParam, and checks its
 * token unless it is a device-ready request. It then dispatches capture, device-info or
 * device-ready work. When a capture needs a GUI, the dialog is shown on the form's UI thread while
 * the capture runs on the connection thread. The reply is built from an OutputParam, given a new
 * internal token except for device-ready requests, and written back on the same socket.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using PrecisionRDServiceHelper;
using PrecisionRDServiceHelper.BiometricCapture;
using System.ComponentModel;

namespace NorvoRa
{
    public class PreRDServiceAPP : Form
    {
        /// <summary>
        /// Replaced by ReadConfig in the constructor; the load handler compares it
        /// case-insensitively with Strings.X() to decide whether to hide the form and start the
        /// listener.
        /// </summary>
        string _isTrayOnly = Strings.X();
        /// <summary>
        /// Both come from application settings: _listeningPort is only passed to
        /// Logger.readRegistry, while _webSocketPort is the port Init binds on the loopback
        /// address.
        /// </summary>
        int _listeningPort, _webSocketPort;
        private System.ComponentModel.IContainer _components;
        private NotifyIcon _obvibexTrayIcon;

        /// <summary>
        /// Called by bringToFront with a null class name, so the match is made on the window title
        /// alone.
        /// </summary>
        [DllImport("USER32.DLL", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Asks Windows to trim the process's working set; Run calls it through FreeMemory after
        /// every connection.
        /// </summary>
        [DllImport("psapi.dll")]
        private static extern int EmptyWorkingSet(IntPtr h);

        private void FreeMemory()
        {
            EmptyWorkingSet(System.Diagnostics.Process.GetCurrentProcess().Handle);
        }

        /// <summary>
        /// InitializeComponent must run first because it creates the tray icon. ReadConfig then
        /// fills the tray mode and ports, which must be set before readRegistry gets the listening
        /// port and before the Load event reads the tray mode.
        /// </summary>
        public PreRDServiceAPP()
        {
            InitializeComponent();
            ReadConfig();
            Logger.readRegistry(_listeningPort);
        }

        /// <summary>
        /// A missing port key gives null and a non-numeric one fails to parse, so Int32.Parse
        /// throws either way and the form is never constructed.
        /// </summary>
        private void ReadConfig()
        {
            string _trayMode = Strings.x();
            string _listenPortKey = Strings.Y();
            string _webSocketPortKey = Strings.y();
            _isTrayOnly = ConfigurationManager.AppSettings[_trayMode];
            _listeningPort = Int32.Parse(ConfigurationManager.AppSettings[_listenPortKey]);
            _webSocketPort = Int32.Parse(ConfigurationManager.AppSettings[_webSocketPortKey]);
        }

        /// <summary>
        /// Sets the tooltip and balloon title and shows the icon; a failure is reported in a
        /// message box instead of propagating into the load handler.
        /// </summary>
        private void ObvibexTrayInitialize()
        {
            try
            {
                _obvibexTrayIcon.Text = Strings.Z();
                _obvibexTrayIcon.Visible = true;
                _obvibexTrayIcon.BalloonTipTitle = Strings.Z();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
            finally
            {
                System.GC.Collect();
            }
        }
        /// <summary>
        /// Runs on the thread started by the load handler. Binding to IPAddress.Loopback admits
        /// only clients on this machine, and the backlog of 10 caps pending connections. The accept
        /// loop has no normal exit, so only an exception, for example Bind failing because the port
        /// is in use, ends it; that is logged to both logs, and no further connections are
        /// accepted.
        /// </summary>
        private void Init()
        {
            try
            {
                Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.z());
                Socket _s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint _iPEndPoint = new IPEndPoint(IPAddress.Loopback, _webSocketPort);
                _s.Bind(_iPEndPoint);
                _s.Listen(10);
                Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aA());
                while (true)
                {
                    // Accept blocks until a client connects. Because _sock is declared inside the
                    // loop, each lambda captures its own socket, so every thread handles exactly
                    // one connection and a long capture doesn't hold up other clients.
                    Socket _sock = _s.Accept();
                    Thread _thrd = new Thread(() => Run(_sock));
                    _thrd.Start();
                }
            }
            catch (Exception _ex)
            {
                Logger.WriteLog(3u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aa() + _ex.ToString());
                Logger.WriteEventLog(_ex.ToString());
            }
            finally
            {
                System.GC.Collect();
            }
        }

        /// <summary>
        /// Handles one connection from read to reply. It reads the whole request, parses and
        /// validates it, checks the token, dispatches through GetDataFromCaptureOrDevice, attaches
        /// a fresh token, writes the formatted response, and finally closes the writer and trims
        /// memory. Errors inside the request handling become error codes in the reply rather than
        /// ending the connection without an answer.
        /// </summary>
        private void Run(Socket _sock)
        {
            string _strRcv = string.Empty;
            string _reqParam = string.Empty;
            string _resParam = string.Empty;
            StreamWriter _strmWr = null;
            StreamReader _strmRdr = null;
            OutputParam _outParam = new OutputParam();
            InputParam _inpParam = null;
            RDService objrdservice = new RDService();
            Constant.Capture_Component captureComponent = Constant.Capture_Component.CAPTURE_COMPONENT_SERVICE_DEVICE;
            Constant.Request_Type requestType = Constant.Request_Type.RD_SERVICE;
            char[] charData = null;

            try
            {
                if (_sock.Connected)
                {
                    Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aB());
                    // Passing true makes the stream own the socket, so closing the writer in
                    // finally also closes the connection.
                    NetworkStream _ns = new NetworkStream(_sock, true);
                    _strmWr = new StreamWriter(_ns);
                    _strmRdr = new StreamReader(_ns);
                    Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.ab());
                    // The buffer matches the socket's receive buffer size; with a size of 8192,
                    // for example, each Read returns at most 8192 characters.
                    if (charData == null || charData.Length < _sock.ReceiveBufferSize)
                    {
                        charData = new char[_sock.ReceiveBufferSize];
                    }
                    // Read returns 0 when the client closes without sending, which leaves an empty
                    // request for the parser.
                    int length = _strmRdr.Read(charData, 0, charData.Length);
                    _strRcv = new string(charData, 0, length);
                    // Null characters become spaces, and trailing whitespace is trimmed once the
                    // whole request is read, so the parser sees only the received text.
                    _reqParam = _strRcv.Replace('\0', ' ');

                    Array.Clear(charData, 0, charData.Length);
                    // Keeps reading while the previous read filled the buffer, taken as more to
                    // follow, or while an XML request has not yet reached its closing '>': a long
                    // request can arrive in several reads, each shorter than the buffer. A read of
                    // nothing means the client stopped sending. A request whose length is a
                    // multiple of the buffer's waits for one more read.
                    while (length == charData.Length || (length > 0 && _reqParam.TrimStart().StartsWith("<") && !_reqParam.TrimEnd().EndsWith(">")))
                    {
                        if (charData == null)
                        {
                            charData = new char[_sock.ReceiveBufferSize];
                        }
                        length = _strmRdr.Read(charData, 0, charData.Length);
                        _strRcv = new string(charData, 0, length);
                        _strRcv = _strRcv.Replace('\0', ' ');
                        _reqParam += _strRcv;
                    }
                    // Removes the trailing whitespace, including the spaces that replaced null
                    // characters and any line terminator the client sent.
                    _reqParam = _reqParam.TrimEnd();
                    System.GC.Collect();
                    if (charData != null)
                    {
                        charData = null;
                    }

                    Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aC());
                    try
                    {
                        // parseString fills the request fields and validateparameter checks the
                        // request type against the capture component; either can throw a
                        // PBException, whose code then becomes the reply's error code.
                        _inpParam = new InputParam();
                        _inpParam.parseString(_reqParam);
                        _inpParam.validateparameter(_inpParam.RequestType, _inpParam.CaptureCompnent);
                        captureComponent = _inpParam.CaptureCompnent;
                        requestType = _inpParam.RequestType;
                        // DEVICE_READY skips the token check. Every other request needs
                        // ValidateToken to return 0 for the client's token and transaction number;
                        // any other result sets error 999 and leaves the device untouched.
                        if (requestType != Constant.Request_Type.DEVICE_READY)
                        {
                            if (objrdservice.ValidateToken(_inpParam.tkn, _inpParam.txno) == 0)
                            {
                                _outParam = GetDataFromCaptureOrDevice(_inpParam, captureComponent, requestType);
                            }
                            else
                            {
                                Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.ac());
                                _outParam.ErrorCode = 999.ToString();
                                _outParam.ErrorMsg = Strings.aD();
                            }
                        }
                        else
                        {
                            _outParam = GetDataFromCaptureOrDevice(_inpParam, captureComponent, requestType);
                            System.GC.Collect();
                        }
                    }
                    catch (PBException ex)
                    {
                        _outParam.ErrorCode = ex.ErrorCode.ToString();
                        Logger.WriteLog(3u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.ad() + ex.ErrorCode.ToString());
                    }
                    catch(Exception ex)
                    {
                        _outParam.ErrorCode = 999.ToString();
                        Logger.WriteLog(3u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.ad() + ex.ToString());
                    }

                    // Every reply except device-ready must carry a transaction number. Without
                    // one, error 999 is set. With one, FormInternalToken builds a new token, which
                    // GetInternalToken returns for the client's next request.
                    if (requestType != Constant.Request_Type.DEVICE_READY)
                    {
                        if (string.IsNullOrEmpty(_outParam.txno))
                        {
                            Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aE());
                            _outParam.ErrorCode = 999.ToString();
                            _outParam.ErrorMsg = Strings.aD();
                        }
                        else
                        {
                            if (objrdservice.FormInternalToken(_outParam.txno) == 0)
                            {
                                _outParam.tkn = objrdservice.GetInternalToken();
                            }
                            else
                            {
                                Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.ae());
                                _outParam.ErrorCode = 999.ToString();
                                _outParam.ErrorMsg = Strings.aD();
                            }
                        }
                    }
                    // The response text is tagged with the request type's enum description. The
                    // writer doesn't flush on write, so the line reaches the client only when
                    // finally flushes it.
                    _resParam = _outParam.toString(Constant.EnumDescription(requestType));
                    Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aF());
                    _strmWr.WriteLine(_resParam);
                    Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.af());

                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(3u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aG() + ex.ToString());
                // The socket is shut down here only when an exception escapes; on the normal path
                // it is closed by closing the writer in finally, which also closes the network
                // stream.
                // A connection that the client reset is no longer connected, and Shutdown throws
                // on it; the socket is closed either way.
                try
                {
                    _sock.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException)
                {
                }
                _sock.Close();
            }
            finally
            {
                // This cleanup runs whether the request succeeded or failed: the reply is flushed
                // and the stream and socket closed, then references are cleared and the working
                // set is trimmed.
                if (_strmWr != null)
                {
                    _strmWr.Flush();
                    _strmWr.Close();
                }
                _resParam = null;
                _outParam = null;
                _inpParam = null;
                objrdservice = null;
                _strmRdr = null;
                _reqParam = null;
                _strmWr = null;
                FreeMemory();
                System.GC.Collect();
            }
        }

        /// <summary>
        /// Runs on a worker thread started by GetDataFromCapture. Invoke marshals ShowDialog onto
        /// the form's UI thread and blocks this worker until the dialog closes. The dialog is
        /// disposed afterwards, even if showing it throws.
        /// </summary>
        private void loadGui(FPGUI fpg)
        {
            try
            {
                base.Invoke(new System.Action(() => fpg.ShowDialog()));
            }
            catch(Exception ex)
            {
                Logger.WriteLog(3u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.ag() + ex.ToString());
            }
            finally
            {
                fpg.Dispose();
            }
        }

        /// <summary>
        /// Only CAPTURE_COMPONENT_LOCAL_CAPTURE reaches GetDataFromCapture; any other component
        /// returns NO_CAPTURE_OR_PID_PROVIDED. If an exception escapes, it is logged and the
        /// returned OutputParam carries no error code.
        /// </summary>
        private OutputParam GetDataFromCaptureOrDevice(InputParam inpPara, Constant.Capture_Component captureComponent, Constant.Request_Type requestType)
        {
            OutputParam _outParam = new OutputParam();

            try
            {
                if (captureComponent == Constant.Capture_Component.CAPTURE_COMPONENT_LOCAL_CAPTURE)
                {
                    _outParam = GetDataFromCapture(inpPara, requestType);
                }
                else
                {
                    Logger.WriteLog(3u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aH() + Constant.EnumDescription(requestType));
                    _outParam.ErrorCode = ErrorCode.NO_CAPTURE_OR_PID_PROVIDED.ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(3u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.ah() + ex.ToString());
            }
            finally
            {
                inpPara = null;
                System.GC.Collect();
            }
            return _outParam;
        }

        /// <summary>
        /// Finds a top-level window by its exact title and tries to activate it. A zero handle
        /// means no window matched and is logged as a warning; the result of SetForegroundWindow is
        /// only logged.
        /// </summary>
        public static void bringToFront(string title)
        {
            try
            {
                Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aI());
                IntPtr handle = FindWindow(null, title);
                Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.ai() + handle.ToInt64());
                // Verify that the handle is not IntPtr.Zero.
                if (handle == IntPtr.Zero)
                {
                    Logger.WriteLog(2u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aJ());
                    return;
                }
                Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aj());
                bool _res = SetForegroundWindow(handle);
                Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aK() + _res);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(3u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.ak() + ex.ToString());
            }
            finally
            {
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }
        }

        /// <summary>
        /// For CAPTURE, an fCount equal to Strings.a() runs InitializeFPCapture on a
        /// default-constructed FPGUI. Otherwise the FPGUI is built from the request, and an
        /// IsGUIRequired matching Strings.X() captures without a dialog. Without that match, the
        /// dialog thread starts, capture runs on this thread, and Join waits for the dialog to
        /// close. When fCount parses above 1, the result is taken from objOutDataglobal. A
        /// non-numeric fCount makes Int32.Parse throw after capture; the catch logs it and the
        /// single capture result is returned.
        /// </summary>
        private OutputParam GetDataFromCapture(InputParam inpPara, Constant.Request_Type requestType)
        {
            FPGUI fpGUI = new FPGUI();
            OutputParam _outParam = new OutputParam();
            try
            {
                if (requestType == Constant.Request_Type.CAPTURE)
                {
                    if (!inpPara.fCount.Equals(Strings.a()))
                    {
                        fpGUI = new FPGUI(inpPara);
                        if (inpPara.IsGUIRequired.Equals(Strings.X(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            _outParam = fpGUI.InitializeFPCaptureWithoutGUI(inpPara);
                        }
                        else
                        {
                            Thread t = new Thread(() => loadGui(fpGUI));
                            t.Start();
                            _outParam = fpGUI.InitializeFPCapture(inpPara);
                            t.Join();
                            if (Int32.Parse(inpPara.fCount) > 1)
                            {
                                _outParam = fpGUI.objOutDataglobal;
                                fpGUI.objOutDataglobal = null;
                            }
                        }
                    }
                    else
                    {
                        _outParam = fpGUI.InitializeFPCapture(inpPara);
                    }
                    Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aL());
                }
                else if (requestType == Constant.Request_Type.DEVICE_INFO)
                {
                    Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.al());
                    _outParam = new RDService().NGetDeviceInfo(inpPara);
                    Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aM());
                }
                else if (requestType == Constant.Request_Type.DEVICE_READY)
                {
                    Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.am());
                    _outParam = new RDService().NIsScannerConnected();
                    Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aN());
                }
                else
                {
                    Logger.WriteLog(3u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aH() + Constant.EnumDescription(requestType));
                    _outParam.ErrorCode = ErrorCode.INVALID_REQUEST_PARAM.ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(3u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.an() + ex.ToString());
            }
            finally
            {
                fpGUI = null;
                inpPara = null;
                System.GC.Collect();
            }
            return _outParam;
        }

        /// <summary>
        /// Only a tray-mode value matching Strings.X() hides the form, sets up the tray icon and
        /// starts the listener thread. With any other value the window stays as designed and no
        /// connections are served.
        /// </summary>
        private void PreRDService_Load(object sender, EventArgs e)
        {
            try
            {
                Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aO());
                if (string.Compare(_isTrayOnly, Strings.X(), true) == 0)
                {
                    Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.ao());

                    WindowState = FormWindowState.Minimized;
                    ShowInTaskbar = false;

                    ObvibexTrayInitialize();
                    // A thread created this way is a foreground thread, so the never-ending accept
                    // loop keeps the process alive.
                    Thread t = new Thread(() => InitialWorkinAsService());
                    t.Start();

                    Hide();
                    Logger.WriteLog(1u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aP());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                System.GC.Collect();
            }
        }

        /// <summary>
        /// The tray icon was created inside _components, so disposing the container also disposes
        /// the icon.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (_components != null))
            {
                _components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tray icon is registered with _components so that Dispose cleans it up. The icons for
        /// the tray and the window are loaded from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            this._components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreRDServiceAPP));
            this._obvibexTrayIcon = new System.Windows.Forms.NotifyIcon(this._components);
            this.SuspendLayout();
            // 
            // ObvibexTrayIcon
            // 
            this._obvibexTrayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject(Strings.ap())));
            this._obvibexTrayIcon.Text = Strings.aQ();
            this._obvibexTrayIcon.Visible = true;
            // 
            // PreRDService
            // 
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(Strings.w())));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = Strings.aq();
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Strings.aR();
            this.Load += new System.EventHandler(this.PreRDService_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Thread entry point from the load handler; it runs the accept loop and so lasts the life
        /// of the listener.
        /// </summary>
        private void InitialWorkinAsService()
        {
            Init();
        }
    }
}
