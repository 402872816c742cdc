using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using NorvoRa;
using Xunit;

namespace NorvoRa.Tests
{
    /// <summary>
    /// Starts the capture service as Main does (tray mode, listener on the App.config port) on a
    /// UI thread of its own, with SCANNER_DIR pointing at a fresh folder.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public const int Port = 11150;
        private readonly Thread ui;
        public readonly string ScannerDir = Path.Combine(Path.GetTempPath(), "scanner-" + Guid.NewGuid().ToString("N"));

        public ServiceFixture()
        {
            Environment.SetEnvironmentVariable("SCANNER_DIR", ScannerDir);
            MethodInfo main = typeof(PreRDServiceAPP).Assembly.GetType("PrecisionRDServiceStartup.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            ui = new Thread(() => main.Invoke(null, null)) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Until(() => { try { new TcpClient("127.0.0.1", Port).Close(); return true; } catch (SocketException) { return false; } });
        }

        public void Dispose()
        {
            Close(Application.OpenForms.OfType<PreRDServiceAPP>().First());
            ui.Join(10000);
        }

        /// <summary>
        /// Disposes the program's form on its thread and destroys every window left (the tray
        /// icon's among them): Mono's finalizers hang on a window still open when the test domain
        /// unloads.
        /// </summary>
        public static void Close(Form form)
        {
            IDictionary windows = (IDictionary)typeof(NativeWindow).GetField("window_collection", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            form.Invoke(new Action(() =>
            {
                form.Dispose();
                foreach (NativeWindow window in windows.Values.Cast<NativeWindow>().ToList())
                {
                    window.DestroyHandle();
                }
            }));
        }

        /// <summary>
        /// A connected scanner whose folder holds device.txt and the images of the given fingers.
        /// </summary>
        public void Connect(params int[] fingers)
        {
            Directory.CreateDirectory(ScannerDir);
            File.WriteAllLines(Path.Combine(ScannerDir, "device.txt"), new[] { "FS-80", "SN-0042" });
            foreach (int finger in fingers)
            {
                File.WriteAllBytes(Path.Combine(ScannerDir, finger + ".bmp"), Image(finger));
            }
        }

        public void Disconnect()
        {
            if (Directory.Exists(ScannerDir))
            {
                Directory.Delete(ScannerDir, true);
            }
        }

        public static byte[] Image(int finger)
        {
            return Encoding.ASCII.GetBytes("image of finger " + finger);
        }

        public static string Token(string txno)
        {
            return string.Concat(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(txno)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Sends one request to the service's port and returns its reply line as XML.
        /// </summary>
        public static XElement Send(string request)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", Port))
            {
                client.ReceiveTimeout = 60000;
                NetworkStream stream = client.GetStream();
                byte[] bytes = Encoding.ASCII.GetBytes(request);
                stream.Write(bytes, 0, bytes.Length);
                return XElement.Parse(new StreamReader(stream).ReadLine());
            }
        }

        public static string Capture(string txno, string fingers, string window)
        {
            return string.Format("<Req RequestType=\"CAPTURE\" CaptureComponent=\"LOCAL_CAPTURE\" fCount=\"{0}\" FingerID=\"{1}\" IsGUIRequired=\"{2}\" txno=\"{3}\" tkn=\"{4}\"/>",
                fingers.Split(',').Length, fingers, window, txno, Token(txno));
        }

        public static void Until(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        public static FPGUI Window()
        {
            FPGUI window = null;
            Until(() => (window = Application.OpenForms.OfType<FPGUI>().FirstOrDefault(f => f.Visible)) != null);
            return window;
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Clicks one of the capture window's picture buttons, as the user does.
        /// </summary>
        public static void Click(FPGUI window, string button)
        {
            Control control = Field<Control>(window, button);
            MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
            window.Invoke(new Action(() => onClick.Invoke(control, new object[] { EventArgs.Empty })));
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
