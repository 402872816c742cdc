using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ScannerDevice;

namespace PrecisionRDServiceHelper.BiometricCapture
{
    /// <summary>
    /// Talks to the scanner, keeps the captures until the data is formed, and forms and checks the
    /// transaction tokens.
    /// </summary>
    public class RDService
    {
        /// <summary>
        /// Captures in capture order, kept across instances: the capture window captures on one
        /// instance and forms the data on another.
        /// </summary>
        private static readonly List<KeyValuePair<int, byte[]>> s_captures = new List<KeyValuePair<int, byte[]>>();
        private string m_token = String.Empty;

        public OutputParam NIsScannerConnected()
        {
            OutputParam output = new OutputParam();
            output.ErrorCode = Constant.CAPTURE_SUCCESS;
            if (!FingerprintScanner.IsConnected())
            {
                output.ErrorCode = Constant.ERROR_CODE_ZERO;
                output.ErrorMsg = Constant.DEVICE_CONNECTIVITY_ERROR;
            }
            return output;
        }

        public OutputParam NGetDeviceInfo(InputParam input)
        {
            OutputParam output = NIsScannerConnected();
            output.txno = input.txno;
            if (output.ErrorCode.Equals(Constant.CAPTURE_SUCCESS))
            {
                string[] identity = FingerprintScanner.ReadIdentity();
                output.Model = identity[0];
                output.SerialNo = identity[1];
            }
            return output;
        }

        public OutputParam NCaptureFingerPrint(int finger, InputParam input)
        {
            OutputParam output = NIsScannerConnected();
            output.txno = input.txno;
            if (output.ErrorCode.Equals(Constant.CAPTURE_SUCCESS))
            {
                byte[] image = FingerprintScanner.Capture(finger);
                if (image == null)
                {
                    output.ErrorCode = ErrorCode.CAPTURE_FAILED.ToString();
                    output.ErrorMsg = Constant.ERROR_OCCURRED_WHILE_CAPTURE_FP;
                }
                else
                {
                    lock (s_captures)
                    {
                        s_captures.Add(new KeyValuePair<int, byte[]>(finger, image));
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Forms one data block from every kept capture: their count, then each finger's number
        /// and its bytes in base64 ("2;1:Qk0...;7:Qk0...").
        /// </summary>
        public OutputParam NFormUIDAIData(InputParam input)
        {
            OutputParam output = new OutputParam();
            output.txno = input.txno;
            lock (s_captures)
            {
                if (s_captures.Count == 0)
                {
                    output.ErrorCode = ErrorCode.NO_CAPTURE_OR_PID_PROVIDED.ToString();
                    output.ErrorMsg = Constant.DEVICE_ERROR_MSG;
                }
                else
                {
                    output.ErrorCode = Constant.CAPTURE_SUCCESS;
                    output.Data = s_captures.Count + ";" + string.Join(";", s_captures.Select(c => c.Key + ":" + Convert.ToBase64String(c.Value)));
                }
            }
            return output;
        }

        public void NClearUIDAIData()
        {
            lock (s_captures)
            {
                s_captures.Clear();
            }
        }

        /// <summary>
        /// Returns 0 when tkn is the token of txno, 1 otherwise.
        /// </summary>
        public int ValidateToken(string tkn, string txno)
        {
            return Token(txno).Equals(tkn) ? Constant.ZERO : Constant.ONE;
        }

        /// <summary>
        /// Forms the token of txno for GetInternalToken; returns 1 and forms none for an empty
        /// txno.
        /// </summary>
        public int FormInternalToken(string txno)
        {
            if (string.IsNullOrEmpty(txno))
            {
                return Constant.ONE;
            }
            m_token = Token(txno);
            return Constant.ZERO;
        }

        public string GetInternalToken()
        {
            return m_token;
        }

        /// <summary>
        /// The token of a transaction: the hex SHA-256 of its number.
        /// </summary>
        private static string Token(string txno)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(txno ?? String.Empty)).Select(b => b.ToString("x2")));
            }
        }
    }
}
