/*
 * Sends each kind of request over TCP to the one service that ServiceFixture starts for the whole
 * "service" collection, and checks the one-line XML reply. The constructor removes the scanner
 * folder, so each test starts with no scanner and calls Connect with the finger images it needs.
 * Capture tests that set IsGUIRequired to "N" send their request on a task, because the reply
 * comes only after the capture window has been driven. The window is driven through its private
 * controls by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using PrecisionRDServiceHelper;
using Xunit;
using static NorvoRa.Tests.ServiceFixture;

namespace NorvoRa.Tests
{
    /// <summary>
    /// Each request as a client sends it to the running service's port.
    /// </summary>
    [Collection("service")]
    public class RequestTests
    {
        private readonly ServiceFixture service;

        public RequestTests(ServiceFixture service)
        {
            this.service = service;
            // xUnit makes a new instance for each test, so this resets the scanner before each
            // one.
            service.Disconnect();
        }

        /// <summary>
        /// Builds the expected Data in the same form as NFormUIDAIData: Data(2, 9) gives "2;2:"
        /// plus finger 2's base64, then ";9:" plus finger 9's.
        /// </summary>
        private static string Data(params int[] fingers)
        {
            string data = fingers.Length.ToString();
            foreach (int finger in fingers)
            {
                data += ";" + finger + ":" + Convert.ToBase64String(Image(finger));
            }
            return data;
        }

        [Fact]
        public void DeviceReady_ReportsWhetherTheScannerIsConnected()
        {
            const string request = "<Req RequestType=\"DEVICE_READY\" CaptureComponent=\"LOCAL_CAPTURE\"/>";
            // Sent before Connect, so the scanner folder is absent.
            XElement absent = Send(request);
            service.Connect();
            XElement present = Send(request);

            Assert.Equal("DEVICE_READY", present.Name.LocalName);
            Assert.Equal(Constant.CAPTURE_SUCCESS, (string)present.Attribute("ErrorCode"));
            Assert.Equal(Constant.ERROR_CODE_ZERO, (string)absent.Attribute("ErrorCode"));
            // The request carries no tkn, so the reply's tkn is empty.
            Assert.Equal("", (string)present.Attribute("tkn"));
        }

        [Fact]
        public void DeviceInfo_WithTheTokenOfItsTxno_ReturnsTheScannersIdentity()
        {
            service.Connect();
            // The token is the lower-case hex SHA-256 of the same txno, and the reply echoes it.
            XElement reply = Send("<Req RequestType=\"DEVICE_INFO\" CaptureComponent=\"LOCAL_CAPTURE\" txno=\"info-1\" tkn=\"" + Token("info-1") + "\"/>");

            Assert.Equal(Constant.CAPTURE_SUCCESS, (string)reply.Attribute("ErrorCode"));
            // The model and serial come from the two lines that Connect writes to device.txt.
            Assert.Equal("FS-80", (string)reply.Attribute("Model"));
            Assert.Equal("SN-0042", (string)reply.Attribute("SerialNo"));
            Assert.Equal("info-1", (string)reply.Attribute("txno"));
            Assert.Equal(Token("info-1"), (string)reply.Attribute("tkn"));
        }

        [Fact]
        public void DeviceInfo_WithAnotherTxnosToken_IsRefusedWith999()
        {
            service.Connect();
            XElement reply = Send("<Req RequestType=\"DEVICE_INFO\" CaptureComponent=\"LOCAL_CAPTURE\" txno=\"info-2\" tkn=\"" + Token("info-1") + "\"/>");

            // A valid token of a different txno is refused with 999, and no identity is read.
            Assert.Equal("999", (string)reply.Attribute("ErrorCode"));
            Assert.Equal("", (string)reply.Attribute("Model"));
        }

        [Fact]
        public void Request_NamingNoValidType_GetsA999Reply()
        {
            // "FINGER_SCAN" matches no description, and the reply comes back as an RD_SERVICE
            // element carrying 999.
            XElement reply = Send("<Req RequestType=\"FINGER_SCAN\" CaptureComponent=\"LOCAL_CAPTURE\" txno=\"t\" tkn=\"" + Token("t") + "\"/>");

            Assert.Equal("RD_SERVICE", reply.Name.LocalName);
            Assert.Equal("999", (string)reply.Attribute("ErrorCode"));
        }

        [Fact]
        public void Request_ThatNoPathServes_OrWhoseScannerCannotBeRead_GetsA999Reply()
        {
            // SERVICE_DEVICE here and the RD_SERVICE type below are both defined members, yet each
            // gets 999.
            XElement component = Send("<Req RequestType=\"DEVICE_INFO\" CaptureComponent=\"SERVICE_DEVICE\" txno=\"t\" tkn=\"" + Token("t") + "\"/>");
            XElement type = Send("<Req RequestType=\"RD_SERVICE\" CaptureComponent=\"LOCAL_CAPTURE\" txno=\"t\" tkn=\"" + Token("t") + "\"/>");
            // A connected scanner without its identity file: reading the identity throws.
            Directory.CreateDirectory(service.ScannerDir);
            XElement unreadable = Send("<Req RequestType=\"DEVICE_INFO\" CaptureComponent=\"LOCAL_CAPTURE\" txno=\"t\" tkn=\"" + Token("t") + "\"/>");

            Assert.Equal(new[] { "999", "999", "999" }, new[] { component, type, unreadable }.Select(r => (string)r.Attribute("ErrorCode")));
        }

        [Fact]
        public void Request_LongerThanOneRead_IsReadWhole()
        {
            service.Connect();
            // 300000 characters, sent once in the txno and hashed into the token, so the request
            // is longer than one read.
            string txno = new string('t', 300000);
            XElement reply = Send("<Req RequestType=\"DEVICE_INFO\" CaptureComponent=\"LOCAL_CAPTURE\" txno=\"" + txno + "\" tkn=\"" + Token(txno) + "\"/>");

            Assert.Equal(Constant.CAPTURE_SUCCESS, (string)reply.Attribute("ErrorCode"));
            // The whole txno comes back, which shows that nothing was cut off.
            Assert.Equal(txno, (string)reply.Attribute("txno"));
        }

        [Fact]
        public void Request_AfterAClientResetItsConnection_IsAnswered_AndItsConnectionClosed()
        {
            using (TcpClient reset = new TcpClient("127.0.0.1", Port))
            {
                // Lingering with a zero timeout makes Dispose reset the connection instead of
                // closing it normally.
                reset.LingerState = new LingerOption(true, 0);
            }
            // Gives the service time to meet the reset before the next client connects.
            Thread.Sleep(500);

            using (TcpClient client = new TcpClient("127.0.0.1", Port))
            {
                client.ReceiveTimeout = 10000;
                byte[] bytes = Encoding.ASCII.GetBytes("<Req RequestType=\"DEVICE_READY\" CaptureComponent=\"LOCAL_CAPTURE\"/>");
                client.GetStream().Write(bytes, 0, bytes.Length);
                StreamReader reader = new StreamReader(client.GetStream());

                Assert.Equal("DEVICE_READY", XElement.Parse(reader.ReadLine()).Name.LocalName);
                // After its one reply line the service closes the connection, so the next read
                // returns null.
                Assert.Null(reader.ReadLine());
            }
        }

        [Fact]
        public void Capture_WithoutTheWindow_FormsTheDataFromTheScanner()
        {
            // Images exist for fingers 1 and 3 but only 3 is requested, so Data holds that one
            // capture and nothing from earlier tests.
            service.Connect(1, 3);
            XElement reply = Send(Capture("cap-1", "3", "X"));

            Assert.Equal(Constant.CAPTURE_SUCCESS, (string)reply.Attribute("ErrorCode"));
            Assert.Equal(Data(3), (string)reply.Attribute("Data"));
            Assert.Equal(Token("cap-1"), (string)reply.Attribute("tkn"));
            Assert.Empty(Application.OpenForms.OfType<FPGUI>());
        }

        [Fact]
        public void Capture_WithoutTheWindow_OfAFingerTheScannerCannotRead_Fails()
        {
            // Only finger 1's image exists, so the capture of finger 4 yields no image.
            service.Connect(1);
            XElement reply = Send(Capture("cap-2", "4", "X"));

            // The reply carries 730 with the capture-failure message, and no Data.
            Assert.Equal("730", (string)reply.Attribute("ErrorCode"));
            Assert.Equal(Constant.ERROR_OCCURRED_WHILE_CAPTURE_FP, (string)reply.Attribute("ErrorMsg"));
            Assert.Equal("", (string)reply.Attribute("Data"));
        }

        [Fact]
        public void Capture_WithTheWindow_OfOneFinger_CapturesAndClosesByItself()
        {
            service.Connect(7);
            // With one finger and the window, no click is needed: the reply comes and the window
            // closes by itself.
            XElement reply = Send(Capture("cap-3", "7", "N"));

            Assert.Equal(Constant.CAPTURE_SUCCESS, (string)reply.Attribute("ErrorCode"));
            Assert.Equal(Data(7), (string)reply.Attribute("Data"));
            Until(() => Application.OpenForms.OfType<FPGUI>().Count() == 0);
        }

        [Fact]
        public void Capture_WithTheWindow_OfTwoFingers_TakesOneClickOfTheCaptureButtonEach()
        {
            service.Connect(2, 9);
            // The request runs on a task because Send blocks until the window is finished with.
            Task<XElement> reply = Task.Run(() => Send(Capture("cap-4", "2,9", "N")));
            FPGUI window = Window();
            // lblmsg, btnSecondary and btnClose are the window's private field names; renaming
            // them breaks these tests.
            Label message = Field<Label>(window, "lblmsg");
            Until(() => message.Text.StartsWith(Constant.CAPTURE));

            Click(window, "btnSecondary");
            Until(() => message.Text.Contains(Constant.CAPTURED_SUCCESSFULLY_AWAIT_EQUAL_MSG));
            // One finger of the two has been captured, so no reply has come yet.
            Assert.False(reply.IsCompleted);
            // The second click captures finger 9 and lets the reply go out.
            Click(window, "btnSecondary");

            Assert.True(reply.Wait(30000));
            Assert.Equal(Constant.CAPTURE_SUCCESS, (string)reply.Result.Attribute("ErrorCode"));
            Assert.Equal(Data(2, 9), (string)reply.Result.Attribute("Data"));
            Assert.Equal(Token("cap-4"), (string)reply.Result.Attribute("tkn"));
        }

        [Fact]
        public void Capture_WithTheWindow_AbortedByTheOtherButton_RepliesAborted()
        {
            service.Connect(2, 9);
            Task<XElement> reply = Task.Run(() => Send(Capture("cap-5", "2,9", "N")));
            FPGUI window = Window();
            Until(() => Field<Label>(window, "lblmsg").Text.StartsWith(Constant.CAPTURE));

            // btnClose ends the capture before any finger is taken; the reply is 730 with the
            // abort message, and it still echoes txno.
            Click(window, "btnClose");

            Assert.True(reply.Wait(30000));
            Assert.Equal("730", (string)reply.Result.Attribute("ErrorCode"));
            Assert.Equal(Constant.CAPTURE_ABORTED_BY_USER, (string)reply.Result.Attribute("ErrorMsg"));
            Assert.Equal("cap-5", (string)reply.Result.Attribute("txno"));
        }

        [Fact]
        public void Capture_WithTheWindow_OfMoreFingersThanItNames_FailsWithADeviceError()
        {
            service.Connect(2);
            // Capture writes fCount="1" for one finger; Replace raises it to 2, while FingerID
            // still names only finger 2.
            Task<XElement> reply = Task.Run(() => Send(Capture("cap-6", "2", "N").Replace("fCount=\"1\"", "fCount=\"2\"")));
            FPGUI window = Window();
            Label message = Field<Label>(window, "lblmsg");
            Until(() => message.Text.StartsWith(Constant.CAPTURE));

            Click(window, "btnSecondary");
            Until(() => message.Text.Contains(Constant.CAPTURED_SUCCESSFULLY_AWAIT_EQUAL_MSG));
            // Because fCount says two, a second click is asked for; after it the reply is 730 with
            // no Data, but the token is still set.
            Click(window, "btnSecondary");

            Assert.True(reply.Wait(30000));
            Assert.Equal("730", (string)reply.Result.Attribute("ErrorCode"));
            Assert.Equal("", (string)reply.Result.Attribute("Data"));
            Assert.Equal(Token("cap-6"), (string)reply.Result.Attribute("tkn"));
            // A DEVICE_READY sent afterwards still succeeds, so the service keeps answering after
            // the failure.
            Assert.Equal(Constant.CAPTURE_SUCCESS, (string)Send("<Req RequestType=\"DEVICE_READY\" CaptureComponent=\"LOCAL_CAPTURE\"/>").Attribute("ErrorCode"));
        }
    }
}
