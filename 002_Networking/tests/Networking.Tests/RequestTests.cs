/*
 * Sends requests to the running program as a client does, through the fixture's Send, and checks
 * the reply element that comes back. It also checks what the program does in response: the tray
 * balloon, an HTTPS post to a local server, or a download window driven by clicking its controls.
 * SEND_HTTP_REQUEST bodies travel in hex both ways, so HttpRequest encodes the body and Answer
 * decodes the reply.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using PrecisionManagementApp;
using Strings;
using Xunit;
using static Networking.Tests.ProgramFixture;

namespace Networking.Tests
{
    /// <summary>
    /// Each request as a client sends it to the running program's port.
    /// </summary>
    [Collection("program")]
    public class RequestTests
    {
        /// <summary>
        /// Kept for its Files folder, where the download tests place the files that are then
        /// fetched from FilePort.
        /// </summary>
        private readonly ProgramFixture program;

        public RequestTests(ProgramFixture program)
        {
            this.program = program;
        }

        private static string HttpRequest(string body, string url)
        {
            // Builds a SEND_HTTP_REQUEST with the body hex-encoded through Hex and a
            // Requesttimeout of 1; InputParm does not check the root element name.
            return string.Format("<GetString30 RequestType=\"SEND_HTTP_REQUEST\" Requestxml=\"{0}\" Requesturl=\"{1}\" Requesttimeout=\"1\"/>", Hex(body), url);
        }

        [Fact]
        public void DeviceStatusLine_IsAnsweredAndShownAsTheTrayBalloon()
        {
            NotifyIcon icon = Field<NotifyIcon>(App, "notifyIcon");

            XElement reply = XElement.Parse(Send("PB510    battery low"));
            XElement other = XElement.Parse(Send("HELLO THERE, SERVICE"));

            Assert.Equal(StringPool.GetString34(), (string)reply.Attribute("ErrorCode"));
            Assert.Equal(StringPool.GetString34(), (string)other.Attribute("ErrorCode"));
            // The balloon keeps the first line, so the second line, answered with the same
            // ErrorCode, does not replace it.
            Assert.Equal("PB510    battery low", icon.BalloonTipText);
        }

        /// <summary>
        /// The HTTPS stand-in's answer that a reply carries in hex, and the answer due for body.
        /// </summary>
        private static string[] Answer(XElement reply, string body)
        {
            // The local HTTPS server is expected to answer with the body's length and its
            // lowercase SHA-256 hex; e.g. the 34-character enrol body gives Bytes="34".
            string hash = string.Concat(SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(body)).Select(b => b.ToString("x2")));
            // Responsexml is decoded two hex digits per byte; e.g. "3C52" becomes "<R".
            string answer = Encoding.ASCII.GetString(Enumerable.Range(0, ((string)reply.Attribute("Responsexml")).Length / 2)
                .Select(i => Convert.ToByte(((string)reply.Attribute("Responsexml")).Substring(i * 2, 2), 16)).ToArray());
            return new[] { "<Reply Bytes=\"" + body.Length + "\" Sha256=\"" + hash + "\"/>", answer };
        }

        [Fact]
        public void SendHttpRequest_PostsTheDecodedRequest_AndEncodesTheServersAnswer()
        {
            const string body = "<Enrol Id=\"17\">fingerprint</Enrol>";
            XElement reply = XElement.Parse(Send(HttpRequest(body, "https://localhost:" + HttpsPort + "/enrol")));

            string[] answer = Answer(reply, body);
            Assert.Equal("SEND_HTTP_REQUEST", (string)reply.Attribute("ReqType"));
            Assert.Equal(answer[0], answer[1]);
        }

        [Fact]
        public void SendHttpRequest_LongerThanOneRead_IsSentWhole()
        {
            // A 150000-character body: a matching hash shows that every byte reached the server,
            // not just a first part.
            string body = "<Enrol>" + new string('f', 150000) + "</Enrol>";
            string[] answer = Answer(XElement.Parse(Send(HttpRequest(body, "https://localhost:" + HttpsPort + "/enrol"))), body);

            Assert.Equal(answer[0], answer[1]);
        }

        [Fact]
        public void Requests_FromTwoClientsAtOnce_EachGetTheirOwnReply()
        {
            // A server that takes the first request's connection and answers nothing until the
            // second request has its reply.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            Task<TcpClient> held = silent.AcceptTcpClientAsync();
            // The first request targets this listener, which accepts the connection but never
            // answers.
            Task<string> first = Task.Run(() => Send(HttpRequest("<Enrol/>", "https://localhost:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/enrol")));
            // Waiting for the accept makes sure the first request is in progress before the second
            // is sent.
            Assert.True(held.Wait(30000));

            XElement second = XElement.Parse(Send("HELLO THERE, SERVICE"));
            // Closing the held connection without answering is what makes the first request end
            // with GetString39.
            held.Result.Close();
            silent.Stop();

            Assert.Equal(StringPool.GetString34(), (string)second.Attribute("ErrorCode"));
            Assert.True(first.Wait(30000));
            Assert.Equal("SEND_HTTP_REQUEST", (string)XElement.Parse(first.Result).Attribute("ReqType"));
            Assert.Equal(StringPool.GetString39(), (string)XElement.Parse(first.Result).Attribute("Responsexml"));
        }

        [Fact]
        public void SendHttpRequest_WithNoServerAnswering_RepliesGetString39()
        {
            // One past the HTTPS server's port, where nothing is expected to listen.
            XElement reply = XElement.Parse(Send(HttpRequest("<Enrol/>", "https://localhost:" + (HttpsPort + 1) + "/enrol")));

            Assert.Equal(StringPool.GetString39(), (string)reply.Attribute("Responsexml"));
        }

        [Fact]
        public void SendHttpRequest_WithoutAUrl_IsNotSent()
        {
            XElement reply = XElement.Parse(Send("<GetString30 RequestType=\"SEND_HTTP_REQUEST\" Requestxml=\"" + Hex("<Enrol/>") + "\"/>"));

            Assert.Equal(StringPool.GetString34(), (string)reply.Attribute("ErrorCode"));
            // Without Requesturl, the program sends nothing and replies with an empty Responsexml.
            Assert.Equal("", (string)reply.Attribute("Responsexml"));
        }

        [Fact]
        public void DownloadFileRequest_OpensTheWindow_AndDownloadsBesideThePickedFolder()
        {
            File.WriteAllText(Path.Combine(program.Files, "manual.txt"), "the manual");
            // Mono's folder dialog selects folders under the home folder.
            string picked = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "picked-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(picked);

            // The reply arrives before any folder is picked, so the download request does not wait
            // for the window.
            XElement reply = XElement.Parse(Send("<GetString30 RequestType=\"DOWNLOAD_FILE_REQUEST\" Downloadlink=\"http://localhost:" + FilePort + "/manual.txt\"/>"));
            DownLoadGUI window = Window<DownLoadGUI>(w => true);
            window.BeginInvoke(new Action(Field<Button>(window, "btn_download").PerformClick));
            Form folders = Window<Form>(f => f.Controls.OfType<TreeView>().Any());
            folders.Invoke(new Action(() =>
            {
                TreeView tree = folders.Controls.OfType<TreeView>().First();
                // The folder dialog's tree is reached by reflection to set SelectedPath, since its
                // type is not referenced here.
                tree.GetType().GetProperty("SelectedPath").SetValue(tree, picked);
                folders.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            }));

            // GetString4() stands where the path separator was, so the file lands beside the folder.
            string file = picked + StringPool.GetString4() + "manual.txt";
            // The restart button becoming visible marks the end of the download; only then is the
            // window closed and the file read.
            Until(() => Field<Button>(window, "btn_restart").Visible);
            window.Invoke(new Action(window.Close));
            Assert.Equal(StringPool.GetString34(), (string)reply.Attribute("ErrorCode"));
            string downloaded = File.ReadAllText(file);
            File.Delete(file);
            Directory.Delete(picked);
            Assert.Equal("the manual", downloaded);
        }

        [Fact]
        public void DownloadFileRequest_WhenThePickIsCancelled_CanPickAgain_AndAFailedDownloadClosesTheWindow()
        {
            Send("<GetString30 RequestType=\"DOWNLOAD_FILE_REQUEST\" Downloadlink=\"http://localhost:" + FilePort + "/missing.txt\"/>");
            DownLoadGUI window = Window<DownLoadGUI>(w => true);
            Button download = Field<Button>(window, "btn_download");
            window.BeginInvoke(new Action(download.PerformClick));
            Form folders = Window<Form>(f => f.Controls.OfType<TreeView>().Any());
            // Cancelling the folder pick re-enables the download button, so the user can pick
            // again.
            folders.Invoke(new Action(folders.Controls.OfType<Button>().First(b => b.Text == "Cancel").PerformClick));
            Until(() => download.Enabled);

            window.BeginInvoke(new Action(download.PerformClick));
            folders = Window<Form>(f => f.Controls.OfType<TreeView>().Any());
            folders.Invoke(new Action(() =>
            {
                TreeView tree = folders.Controls.OfType<TreeView>().First();
                tree.GetType().GetProperty("SelectedPath").SetValue(tree, Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                folders.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            }));

            // missing.txt was never written to the served folder, so the download fails and the
            // window closes on its own.
            Until(() => !Application.OpenForms.OfType<DownLoadGUI>().Any());
        }
    }
}
