/*
 * Shows a borderless, topmost capture window that drives RDService to capture fingerprints and
 * package them as UIDAI data in an OutputParam. A caller uses InitializeFPCaptureWithoutGUI or
 * InitializeFPCapture: a count of zero or one captures a single finger at once, while a count
 * above one only prepares the window and prompts the user. In a multi-finger capture, each click
 * on btnSecondary runs FPGUI_Load. That starts one thread that captures the current finger and
 * sets bCaptureCompleated or bCaptureFailed, and one that polls those flags. The threads share
 * fpCount, the flags and objOutDataglobal, and change controls only through Invoke onto the
 * window's thread. Once fpCount passes the requested count, the polling thread forms the UIDAI
 * data into objOutDataglobal and closes the window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using PrecisionRDServiceHelper;
using PrecisionRDServiceHelper.BiometricCapture;
using PrecisionRDServiceStartup;
using System.Diagnostics;

namespace NorvoRa
{
    public class FPGUI : Form
    {
        #region "PInvoke"
        /// <summary>
        /// EmptyWorkingSet asks Windows to remove as many pages as it can from the given process's
        /// working set; its return value is ignored here.
        /// </summary>
        [DllImport("psapi.dll")]
        private static extern int EmptyWorkingSet(IntPtr hwProc);

        /// <summary>
        /// Holds the multi-finger result: it is written by the capture threads and the abort
        /// handler and read back through objOutDataglobal. It stays null after zero- or one-finger
        /// requests made through InitializeFPCapture.
        /// </summary>
        OutputParam objOutData = null;
        public OutputParam objOutDataglobal
        {
            get
            {
                return objOutData;
            }
            set
            {
                objOutData = value;
            }
        }

        /// <summary>
        /// Called from both Initialize methods' finally blocks, next to a forced GC.Collect, to
        /// trim the process's memory after a capture attempt.
        /// </summary>
        private void MinimizeMemory()
        {
            EmptyWorkingSet(Process.GetCurrentProcess().Handle);
        }

        #endregion "PInvoke"

        /// <summary>
        /// Both codes go into ErrorCode as strings. This one covers failed captures, failed
        /// packaging and user aborts; RDS_VALIDATION_ERROR_CODE covers only the connectivity and
        /// port-conflict cases in InitializeFPCapture.
        /// </summary>
        private const int DEVICE_ERROR_CODE = 730;
        private const int RDS_VALIDATION_ERROR_CODE = 700;
        /// <summary>
        /// Passed as the log type to every Logger.WriteLog call in this class, including the
        /// informational wait-for-handle message.
        /// </summary>
        private const uint LOG_TYPE_ERROR = 3;

        /// <summary>
        /// Position of the finger being captured. It indexes FingerID at fpCount - 1 and picks the
        /// display name through GetFinger, and only the polling thread advances it, after a
        /// success.
        /// </summary>
        int fpCount = Constant.ONE;
        /// <summary>
        /// Set by the capture thread when a finger is read and cleared by the polling thread once
        /// it has handled that finger; bCaptureFailed follows the same hand-off for a failed
        /// finger.
        /// </summary>
        public bool bCaptureCompleated = false;
        public bool bCaptureAborted = false;
        public bool bCaptureFailed = false;
        /// <summary>
        /// These run CaptureFingerPrint and CaptureFormattedFingerPrint as background threads, so
        /// they do not keep the process alive after the foreground threads end.
        /// </summary>
        Thread imageThread;
        Thread fpCaptureThread;
        /// <summary>
        /// The request given to the constructor; both worker threads read fCount, FingerID and txno
        /// from this object, not from the argument of InitializeFPCapture.
        /// </summary>
        InputParam objin1 = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pbFPImage;
        private System.Windows.Forms.Label lblmsg;
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// btnSecondary's click starts a capture round and btnClose's click aborts; the wiring is
        /// at the end of InitializeComponent.
        /// </summary>
        private System.Windows.Forms.PictureBox btnSecondary;
        private System.Windows.Forms.PictureBox btnClose;

        public FPGUI()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Chains to the parameterless constructor so the controls exist before the request is
        /// stored; multi-finger capture needs this overload, since its threads use objin1.
        /// </summary>
        public FPGUI(InputParam objin)
            : this()
        {
            objin1 = objin;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            PreRDServiceAPP.bringToFront(this.Name);
            EnableControl(false);
            this.WaitControl(false);
        }

        #region "Function that return to VB"
        /// <summary>
        /// Function that call the finger print capture function without GUI.
        /// </summary>
        public OutputParam InitializeFPCaptureWithoutGUI(InputParam inputParam)
        {
            // Captures one finger without prompts. Any count other than zero or one does nothing
            // and returns an empty OutputParam. An unparsable fCount throws FormatException, which
            // is logged and also yields that empty OutputParam.
            InputParam objInData = inputParam;
            OutputParam objODataPlatform = new OutputParam();
            RDService objFPRdService = null;
            try
            {
                objFPRdService = new RDService();

                if (int.Parse(objInData.fCount) == Constant.ONE
                    || int.Parse(objInData.fCount) == Constant.ZERO)
                {
                    // The requested finger is captured, as with the window; without finger IDs,
                    // the first position.
                    int iFingerIndex = fpCount;
                    if (objInData.FingerID != null && objInData.FingerID.Count > 0)
                    {
                        iFingerIndex = objInData.FingerID[fpCount - 1];
                    }
                    objODataPlatform = objFPRdService.NCaptureFingerPrint(iFingerIndex, objInData);

                    // Packaging runs only after a successful capture. A non-success code from
                    // either step is replaced by DEVICE_ERROR_CODE, with a message naming the
                    // failed step, so the device's own code is not returned.
                    if (objODataPlatform.ErrorCode.Equals(Constant.CAPTURE_SUCCESS))
                    {
                        objODataPlatform = objFPRdService.NFormUIDAIData(objInData);
                        if (!objODataPlatform.ErrorCode.Equals(Constant.CAPTURE_SUCCESS))
                        {
                            objODataPlatform.ErrorCode = DEVICE_ERROR_CODE.ToString();
                            objODataPlatform.ErrorMsg = Constant.DEVICE_ERROR_MSG;
                        }
                    }
                    else
                    {
                        objODataPlatform.ErrorCode = DEVICE_ERROR_CODE.ToString();
                        objODataPlatform.ErrorMsg = Constant.ERROR_OCCURRED_WHILE_CAPTURE_FP;
                    }
                    // Buffered capture data is cleared on both the success and failure paths
                    // before the window is closed.
                    objFPRdService.NClearUIDAIData();
                    // Close runs through Invoke, which throws when the form has no window handle;
                    // that exception is logged below and the result already assigned is still
                    // returned.
                    CloseWaitControl();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown; the caller receives whatever
                // objODataPlatform held when the exception was thrown.
                Logger.WriteLog(LOG_TYPE_ERROR, Constant.COMMUNICATION_APPLICATION_HEADER, Constant.EXCEPTION_RESPONSE + ex.ToString());
            }
            finally
            {
                objFPRdService = null;
                GC.Collect();
                MinimizeMemory();
            }

            return objODataPlatform;
        }
        /// <summary>
        /// Method that call the finger print capture function.
        /// </summary>
        public OutputParam InitializeFPCapture(InputParam inputParam)
        {
            InputParam objInData = inputParam;
            OutputParam objODataPlatform = null;
            RDService objFPRdService = null;
            try
            {
                objFPRdService = new RDService();
                // The transaction number is copied first, so the count-above-one path and
                // exceptions raised after this line return a result carrying txno.
                objODataPlatform = new OutputParam();
                objODataPlatform.txno = objInData.txno;

                // The handle must exist before Invoke can marshal calls to the UI thread, and the
                // dialog's thread creates it: a CreateControl here could create it on this thread
                // (Mono does, once the dialog is visible), after which Invoke runs here and hangs.
                // A zero count exits after one check; other counts keep waiting until the handle
                // exists.
                while (!IsHandleCreated)
                {
                    Logger.WriteLog(LOG_TYPE_ERROR, Constant.COMMUNICATION_APPLICATION_HEADER, Constant.CREATING_HANDLE);
                    Thread.Sleep(10);
                    // fCount is re-parsed on each pass; a non-numeric value throws here and the
                    // catch closes the window and logs.
                    if (int.Parse(objInData.fCount) == Constant.ZERO)
                    {
                        break;
                    }
                }

                // One finger with the window: the buttons are disabled and hidden during the
                // capture, and result codes are mapped more finely than in the zero-count branch.
                if (int.Parse(objInData.fCount) == Constant.ONE)
                {
                    EnableControl(false);
                    this.WaitControl(false);
                    SetText(Constant.L0_FINGERPRINT_CAPTURE);
                    // Without FingerID this branch requests index 0, whereas the zero-count branch
                    // and InitializeFPCaptureWithoutGUI pass fpCount.
                    int iFingerIndex = 0;
                    if (objInData.FingerID != null && objInData.FingerID.Count > 0)
                    {
                        iFingerIndex = objInData.FingerID[fpCount - 1];
                    }
                    objODataPlatform = objFPRdService.NCaptureFingerPrint(iFingerIndex, objInData);

                    // Success goes on to packaging. ERROR_CODE_ZERO becomes a connectivity error
                    // and PORT_CONFLICT a port-conflict error, both under
                    // RDS_VALIDATION_ERROR_CODE; every other failure gets DEVICE_ERROR_CODE.
                    if (objODataPlatform.ErrorCode.Equals(Constant.CAPTURE_SUCCESS))
                    {
                        objODataPlatform = objFPRdService.NFormUIDAIData(objInData);
                        if (!objODataPlatform.ErrorCode.Equals(Constant.CAPTURE_SUCCESS))
                        {
                            objODataPlatform.ErrorCode = DEVICE_ERROR_CODE.ToString();
                            objODataPlatform.ErrorMsg = Constant.DEVICE_ERROR_MSG;
                        }
                    }
                    else if (objODataPlatform.ErrorCode.Equals(Constant.ERROR_CODE_ZERO))
                    {
                        objODataPlatform.ErrorCode = RDS_VALIDATION_ERROR_CODE.ToString();
                        objODataPlatform.ErrorMsg = Constant.DEVICE_CONNECTIVITY_ERROR;
                    }
                    else if (objODataPlatform.ErrorCode.Equals(Constant.PORT_CONFLICT))
                    {
                        objODataPlatform.ErrorCode = RDS_VALIDATION_ERROR_CODE.ToString();
                        objODataPlatform.ErrorMsg = Constant.PORT_CONFLICT_ERROR;
                    }
                    else
                    {
                        objODataPlatform.ErrorCode = DEVICE_ERROR_CODE.ToString();
                        objODataPlatform.ErrorMsg = Constant.ERROR_OCCURRED_WHILE_CAPTURE_FP;
                    }
                    objFPRdService.NClearUIDAIData();
                    CloseWaitControl();
                }
                else if (int.Parse(objInData.fCount) == Constant.ZERO)
                {
                    // A zero count always captures at fpCount and ignores FingerID. Unlike the
                    // one-finger branch, it neither changes the controls nor calls
                    // CloseWaitControl.
                    objODataPlatform = objFPRdService.NCaptureFingerPrint(fpCount, objInData);
                    if (objODataPlatform.ErrorCode.Equals(Constant.CAPTURE_SUCCESS))
                    {
                        objODataPlatform = objFPRdService.NFormUIDAIData(objInData);
                        if (!objODataPlatform.ErrorCode.Equals(Constant.CAPTURE_SUCCESS))
                        {
                            objODataPlatform.ErrorCode = DEVICE_ERROR_CODE.ToString();
                            objODataPlatform.ErrorMsg = Constant.DEVICE_ERROR_MSG;
                        }
                    }
                    else
                    {
                        objODataPlatform.ErrorCode = DEVICE_ERROR_CODE.ToString();
                        objODataPlatform.ErrorMsg = Constant.ERROR_OCCURRED_WHILE_CAPTURE_FP;
                    }
                    objFPRdService.NClearUIDAIData();
                }
                else if (int.Parse(objInData.fCount) > 1)
                {
                    // Count above one: no capture happens here. A fresh objOutDataglobal carrying
                    // txno is prepared, the buttons are shown and enabled, and the prompt names
                    // the finger at fpCount. The method returns a result with txno set and nothing
                    // captured; capture then proceeds through btnSecondary clicks.
                    objOutDataglobal = new OutputParam();
                    objOutDataglobal.txno = objInData.txno;
                    this.pbFPImage.Image = Resources2.SuccessBitmap;
                    // The half-second pause runs on the calling thread, between showing the
                    // success image and revealing the buttons.
                    Thread.Sleep(500);
                    EnableControl(true);
                    WaitControl(true);
                    SetText(Constant.CAPTURE + GetFinger(fpCount) + Constant.TEXTWAIT);
                }
                else
                {
                    // A negative count closes the window and returns the result that carries only
                    // txno.
                    CloseWaitControl();
                }
            }
            catch (Exception ex)
            {
                CloseWaitControl();
                Logger.WriteLog(LOG_TYPE_ERROR, Constant.COMMUNICATION_APPLICATION_HEADER, Constant.EXCEPTION_RESPONSE + ex.ToString());
            }
            finally
            {
                objFPRdService = null;
                // The finally block trims memory on every path, including after an exception.
                MinimizeMemory();
                objInData = null;
                GC.Collect();
            }
            return objODataPlatform;
        }
        /// <summary>
        /// Method that call function to capture formatted FP which are used for authentication purpose.
        /// </summary>
        private void CaptureFingerPrint(InputParam objin1)
        {
            // Runs on imageThread and reads one finger per click. It reports only through the two
            // flags and objOutDataglobal, and the polling thread decides what follows.
            RDService objFPRdService = null;
            try
            {
                objFPRdService = new RDService();

                // Disabled controls raise no Click, so no second round starts during the device
                // call. The controls are re-enabled on every outcome except an exception.
                EnableControl(false);
                // Shows progress as fpCount of fCount, for example 3 of "5" while the third of
                // five fingers is read, placed between the OFFWARD_FROM and OF_CAPS texts.
                SetText(Constant.OFFWARD_FROM + fpCount + Constant.OF_CAPS + objin1.fCount);
                int iFingerIndex = 0;
                if (objin1.FingerID != null && objin1.FingerID.Count > 0)
                {
                    iFingerIndex = objin1.FingerID[fpCount - 1];
                }
                // The device result replaces objOutDataglobal, so after a failed finger it holds
                // the capture's own error code rather than the txno-only object set up earlier.
                objOutDataglobal = objFPRdService.NCaptureFingerPrint(iFingerIndex, objin1);
                // Each outcome sets its flag before re-enabling the controls. Failure messages
                // name the finger through GetFinger(fpCount), not through its FingerID value.
                if (objOutDataglobal.ErrorCode.Equals(Constant.CAPTURE_SUCCESS))
                {
                    bCaptureCompleated = true;
                    this.EnableControl(true);
                }
                else if (objOutDataglobal.ErrorCode.Equals(Constant.ERROR_CODE_ZERO))
                {
                    this.SetText(GetFinger(fpCount) + Constant.CAPTURE_FAILED);
                    bCaptureFailed = true;
                    this.EnableControl(true);
                }
                else
                {
                    this.SetText(GetFinger(fpCount) + Constant.NO_DEVICE_FOUND);
                    bCaptureFailed = true;
                    this.EnableControl(true);
                }
            }
            catch (Exception ex)
            {
                // An exception fails this finger, so the polling thread stops waiting without
                // counting it, and ends the capture with a device error: what was captured before
                // is discarded, not packaged.
                bCaptureFailed = true;
                objFPRdService.NClearUIDAIData();
                objOutDataglobal = new OutputParam();
                objOutDataglobal.txno = objin1.txno;
                objOutDataglobal.ErrorCode = DEVICE_ERROR_CODE.ToString();
                objOutDataglobal.ErrorMsg = Constant.ERROR_OCCURRED_WHILE_CAPTURE_FP;
                CloseWaitControl();
                Logger.WriteLog(LOG_TYPE_ERROR, Constant.COMMUNICATION_APPLICATION_HEADER, Constant.CAPTURE_FP_FUNCTION + ex.ToString());
            }
            finally
            {
                objFPRdService = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Function that captures formated finger print data.
        /// </summary>
        private void CaptureFormattedFingerPrint(InputParam objin1)
        {
            // Runs on fpCaptureThread and spins without pausing until the capture thread sets a
            // flag. It then handles that one finger and returns, so each click produces one pass.
            RDService objFPRdService = null;
            try
            {
                objFPRdService = new RDService();
                do
                {
                    if (bCaptureCompleated)
                    {
                        this.pbFPImage.Image = Resources2.SuccessBitmap;
                        bCaptureCompleated = false;
                        // With fCount "2", the first success makes fpCount 2; the prompt asks for
                        // finger 2 and the loop breaks with the window open. After the second
                        // success fpCount becomes 3, which exceeds 2, so the data is packaged and
                        // the window closes.
                        fpCount++;
                        // With fCount "10", the tenth success makes fpCount 11, so this message
                        // names FINGERNOTCAPTURED as the next finger until the text below replaces
                        // it.
                        this.SetText(GetFinger(fpCount - Constant.ONE) + Constant.CAPTURED_SUCCESSFULLY_AWAIT_EQUAL_MSG + GetFinger(fpCount) + Constant.TEXTWAIT);
                        if (fpCount > int.Parse(objin1.fCount))
                        {
                            this.SetText(GetFinger(fpCount - Constant.ONE) + Constant.BUT_ERROR_OCCURRED_PLS_RETRY);
                            EnableControl(false);
                            // Packaging runs once, after the last finger; nothing between rounds
                            // calls NClearUIDAIData. A failure becomes DEVICE_ERROR_CODE, and the
                            // data is cleared either way before the window closes.
                            objOutDataglobal = objFPRdService.NFormUIDAIData(objin1);
                            if (!objOutDataglobal.ErrorCode.Equals(Constant.CAPTURE_SUCCESS))
                            {
                                objOutDataglobal.ErrorCode = DEVICE_ERROR_CODE.ToString();
                                objOutDataglobal.ErrorMsg = Constant.DEVICE_ERROR_MSG;
                            }
                            objFPRdService.NClearUIDAIData();
                            CloseWaitControl();
                        }
                        break;
                    }
                    // A failed finger only resets its flag; fpCount is unchanged, so the next
                    // btnSecondary click retries the same finger.
                    if (bCaptureFailed)
                    {
                        this.pbFPImage.Image = Resources2.SuccessBitmap;
                        bCaptureFailed = false;
                        break;
                    }
                } while (true);
            }
            catch (Exception ex)
            {
                // Only bCaptureCompleated is reset. The window is closed, and objOutDataglobal
                // keeps whatever the capture thread left in it.
                bCaptureCompleated = false;
                CloseWaitControl();
                Logger.WriteLog(LOG_TYPE_ERROR, Constant.COMMUNICATION_APPLICATION_HEADER, Constant.UID_DATA_CAPTURE_FP_ERROR + ex.ToString());
            }
            finally
            {
                GC.Collect();
                objFPRdService = null;
            }
        }
        #endregion

        /// <summary>
        /// Method that close the GUI.
        /// </summary>
        private void CloseWaitControl()
        {
            // Control.Invoke blocks until the delegate has run on the window's thread, so the
            // calling worker waits for Close to finish; EnableControl, WaitControl and SetText
            // behave the same way.
            this.Invoke(new MethodInvoker(Close));
        }
        /// <summary>
        /// Method that enable or disable application control.
        /// </summary>
        private void EnableControl(bool flag)
        {
            // The enabled and disabled states swap both buttons' images as well; true is passed
            // whenever a click is expected.
            this.Invoke(new MethodInvoker(
                delegate
                {
                    btnSecondary.Enabled = flag;
                    btnClose.Enabled = flag;
                    if (flag)
                    {
                        btnClose.BackgroundImage = Resources2.LogoBitmap;
                        btnSecondary.BackgroundImage = Resources2.ErrorBitmap;
                    }
                    else
                    {
                        btnClose.BackgroundImage = Resources2.ScannerBitmap;
                        btnSecondary.BackgroundImage = Resources2.DeviceBitmap;
                    }
                }
                ));
        }
        /// <summary>
        /// Method that either display or hide buttons.
        /// </summary>
        private void WaitControl(bool flag)
        {
            // Visibility is set separately from the enabled state: InitializeFPCapture hides the
            // buttons for single captures and shows them for multi-finger ones.
            this.Invoke(new MethodInvoker(
                delegate
                {
                    btnClose.Visible = flag;
                    btnSecondary.Visible = flag;
                }
                ));
        }
        /// <summary>
        /// Method that set text in UI.
        /// </summary>
        private void SetText(string message)
        {
            this.Invoke(new MethodInvoker(
                delegate
                {
                    lblmsg.Text = message;
                }
                ));
        }
        /// <summary>
        /// Method that get finger name based on index.
        /// </summary>
        private string GetFinger(int fpCount)
        {
            // Maps a finger position to its display name: 1 to 5 run from left little to left
            // thumb, 6 to 10 from right thumb to right little. Any other value, such as 0 or 11,
            // gives FINGERNOTCAPTURED.
            string srFingerName = string.Empty;
            switch (fpCount)
            {
                case 1:
                    srFingerName = Constant.LEFTHANDLITTLE;
                    break;
                case 2:
                    srFingerName = Constant.LEFTHANDRING;
                    break;
                case 3:
                    srFingerName = Constant.LEFTHANDMIDDLE;
                    break;
                case 4:
                    srFingerName = Constant.LEFTHANDINDEX;
                    break;
                case 5:
                    srFingerName = Constant.LEFTHANDTHUMB;
                    break;
                case 6:
                    srFingerName = Constant.RIGHTHANDTHUMB;
                    break;
                case 7:
                    srFingerName = Constant.RIGHTHANDINDEX;
                    break;
                case 8:
                    srFingerName = Constant.RIGHTHANDMIDDLE;
                    break;
                case 9:
                    srFingerName = Constant.RIGHTHANDRING;
                    break;
                case 10:
                    srFingerName = Constant.RIGHTHANDLITTLE;
                    break;
                default:
                    srFingerName = Constant.FINGERNOTCAPTURED;
                    break;
            }
            return srFingerName;
        }

        /// <summary>
        /// Starts one capture round. InitializeComponent wires this handler to btnSecondary's
        /// Click, so every click creates two new threads that work on the current fpCount.
        /// </summary>
        private void FPGUI_Load(object sender, EventArgs e)
        {
            try
            {
                pbFPImage.Image = Resources2.FingerBitmap;
                // Both threads start together; the poller spins until a flag is set, so neither
                // depends on which thread starts first.
                imageThread = new Thread(FPCapture);
                imageThread.IsBackground = true;
                imageThread.Start();
                fpCaptureThread = new Thread(CaptureUIDAI);
                fpCaptureThread.IsBackground = true;
                fpCaptureThread.Start();
            }
            catch (Exception ex)
            {
                // If a thread fails to start, the window is closed and objOutDataglobal keeps its
                // earlier contents.
                CloseWaitControl();
                Logger.WriteLog(LOG_TYPE_ERROR, Constant.COMMUNICATION_HELPER_HEADER, Constant.GUI_INITIALISION + ex.ToString());
            }
        }

        /// <summary>
        /// Function that call FP capture process.
        /// </summary>
        private void FPCapture()
        {
            // Thread entry point: Thread needs a parameterless method, so the request comes from
            // objin1 instead of an argument.
            CaptureFingerPrint(objin1);
        }

        /// <summary>
        /// Function that waits for the capture result and forms the UIDAI data.
        /// </summary>
        private void CaptureUIDAI()
        {
            // Thread entry point for the polling side, reading the same objin1 as the capture
            // thread.
            CaptureFormattedFingerPrint(objin1);
        }

        /// <summary>
        /// Wired to btnClose's Click. It aborts by clearing buffered data and stamping
        /// objOutDataglobal with DEVICE_ERROR_CODE and the user-abort message, then closes. When
        /// objOutDataglobal is null, the assignment throws, and the catch closes the window and
        /// logs.
        /// </summary>
        private void btnSecondary_Click(object sender, EventArgs e)
        {
            OutputParam objODataPlatform = new OutputParam();
            RDService objFPRdService = new RDService();
            try
            {
                objFPRdService.NClearUIDAIData();
                objOutDataglobal.ErrorCode = DEVICE_ERROR_CODE.ToString();
                objOutDataglobal.ErrorMsg = Constant.CAPTURE_ABORTED_BY_USER;
                CloseWaitControl();
            }
            catch (Exception ex)
            {
                CloseWaitControl();
                Logger.WriteLog(LOG_TYPE_ERROR, Constant.COMMUNICATION_HELPER_HEADER, Constant.ABORT_FP_ERROR + ex.ToString());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed-size, borderless, topmost window. The Click wiring at the end of each
        /// button block is what ties FPGUI_Load and btnSecondary_Click to the two picture buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FPGUI));
            this.pbFPImage = new System.Windows.Forms.PictureBox();
            this.lblmsg = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.btnSecondary = new System.Windows.Forms.PictureBox();
            this.btnClose = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbFPImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSecondary)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
            this.SuspendLayout();
            // 
            // pbFPImage
            // 
            this.pbFPImage.BackColor = System.Drawing.Color.Transparent;
            this.pbFPImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pbFPImage.Image = Resources2.FingerBitmap;
            this.pbFPImage.Location = new System.Drawing.Point(97, 128);
            this.pbFPImage.Margin = new System.Windows.Forms.Padding(4);
            this.pbFPImage.Name = "pbFPImage";
            this.pbFPImage.Size = new System.Drawing.Size(271, 300);
            this.pbFPImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbFPImage.TabIndex = 0;
            this.pbFPImage.TabStop = false;
            // 
            // lblmsg
            // 
            this.lblmsg.BackColor = System.Drawing.Color.Transparent;
            this.lblmsg.Font = new System.Drawing.Font(DefaultFont.FontFamily, 10.2F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblmsg.Location = new System.Drawing.Point(72, 30);
            this.lblmsg.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblmsg.Name = "lblmsg";
            this.lblmsg.Size = new System.Drawing.Size(326, 94);
            this.lblmsg.TabIndex = 4;
            this.lblmsg.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // btnSecondary
            // 
            this.btnSecondary.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnSecondary.BackgroundImage")));
            this.btnSecondary.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnSecondary.Location = new System.Drawing.Point(97, 455);
            this.btnSecondary.Name = "btnSecondary";
            this.btnSecondary.Size = new System.Drawing.Size(271, 50);
            this.btnSecondary.TabIndex = 8;
            this.btnSecondary.TabStop = false;
            this.btnSecondary.Click += new System.EventHandler(this.FPGUI_Load);
            // 
            // btnClose
            // 
            this.btnClose.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnClose.BackgroundImage")));
            this.btnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnClose.Location = new System.Drawing.Point(97, 522);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(271, 50);
            this.btnClose.TabIndex = 9;
            this.btnClose.TabStop = false;
            this.btnClose.Click += new System.EventHandler(this.btnSecondary_Click);
            // 
            // FPGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(474, 598);
            this.ControlBox = false;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSecondary);
            this.Controls.Add(this.lblmsg);
            this.Controls.Add(this.pbFPImage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FPGUI";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FPGUI";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pbFPImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSecondary)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
