/*
 * Brings up a running management program and three Python servers it talks to, shared by the tests
 * of one collection. The constructor starts the servers, runs the program's Main on an STA thread
 * and blocks until all four ports accept connections. Dispose closes the form and every native
 * window on the UI thread, waits for Main, then kills the servers.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using PrecisionManagementApp;
using Xunit;

namespace Networking.Tests
{
    /// <summary>
    /// Starts the stand-in servers (management service, HTTPS server, a file server for
    /// downloads) and the management program as Main does, on a UI thread of its own.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        public const int Port = 11250;
        public const int ServicePort = 12672;
        public const int HttpsPort = 18443;
        public const int FilePort = 18000;
        /// <summary>
        /// A fresh temp folder per fixture, served by the file server; the GUID in "N" form is 32
        /// hex digits with no hyphens.
        /// </summary>
        public readonly string Files = Path.Combine(Path.GetTempPath(), "files-" + Guid.NewGuid().ToString("N"));
        private readonly Process[] servers;
        private readonly Thread ui;

        public ProgramFixture()
        {
            // The program's own domain has a base directory that ends with a separator, and the
            // program adds file names to it; the test domain's has none.
            AppDomainSetup setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
            // Trimming first makes this idempotent: /tmp/bin and /tmp/bin/ both become /tmp/bin/.
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../../stubs"));
            // Created before the file server starts, so that it has a folder to serve.
            Directory.CreateDirectory(Files);
            servers = new[]
            {
                Python(Path.Combine(stubs, "management_service.py") + " " + ServicePort),
                Python(Path.Combine(stubs, "https_server.py") + " " + HttpsPort),
                Python("-m http.server " + FilePort + " --bind localhost --directory " + Files)
            };
            // Main is a non-public static method found by reflection; Invoke with null arguments
            // fits a Main that takes none.
            MethodInfo main = typeof(PreMgtApp).Assembly.GetType("Networking.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            ui = new Thread(() => main.Invoke(null, null)) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            foreach (int port in new[] { Port, ServicePort, HttpsPort, FilePort })
            {
                // Each loop pass captures its own port, so every wait checks one port until it
                // accepts a connection or Until fails after 30 seconds.
                Until(() => { try { new TcpClient("localhost", port).Close(); return true; } catch (SocketException) { return false; } });
            }
        }

        private static Process Python(string arguments)
        {
            return Process.Start(new ProcessStartInfo("python3", arguments) { UseShellExecute = false });
        }

        public void Dispose()
        {
            IDictionary windows = (IDictionary)typeof(NativeWindow).GetField("window_collection", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            PreMgtApp app = App;
            app.Invoke(new Action(() =>
            {
                // Mono's finalizers hang on a window still open when the test domain unloads.
                app.Dispose();
                // The windows are copied to a list first, since destroying handles can change the
                // collection being walked.
                foreach (NativeWindow window in windows.Values.Cast<NativeWindow>().ToList())
                {
                    window.DestroyHandle();
                }
            }));
            // Waits up to 10 seconds for Main to return; the result is not checked, and the
            // servers are killed either way.
            ui.Join(10000);
            foreach (Process server in servers)
            {
                server.Kill();
            }
        }

        public static PreMgtApp App
        {
            get { return Application.OpenForms.OfType<PreMgtApp>().First(); }
        }

        /// <summary>
        /// Sends one text to the program's port and returns its reply line.
        /// </summary>
        public static string Send(string request)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", Port))
            {
                client.ReceiveTimeout = 60000;
                NetworkStream stream = client.GetStream();
                byte[] bytes = Encoding.ASCII.GetBytes(request);
                stream.Write(bytes, 0, bytes.Length);
                // No line end is added to the request. The reply is read up to its first line end,
                // or is null if the connection closes first.
                return new StreamReader(stream).ReadLine();
            }
        }

        public static string Hex(string text)
        {
            // Upper-case hex, two digits per byte: "ab" gives "6162".
            return string.Concat(Encoding.ASCII.GetBytes(text).Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// What the stand-in management service keeps now, as it answers the info path.
        /// </summary>
        public static XElement Kept()
        {
            using (WebClient client = new WebClient())
            {
                // UploadString posts by default, here with the body "0".
                return XElement.Parse(client.UploadString("http://localhost:" + ServicePort + "/ProxyInfo", "0"));
            }
        }

        public static void Until(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                // The condition is tried before the deadline check, so one that turns true at the
                // last poll still passes; otherwise the test fails with "timed out".
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        public static T Window<T>(Func<T, bool> ready) where T : Form
        {
            T window = null;
            Until(() => (window = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && ready(f))) != null);
            return window;
        }

        /// <summary>
        /// Waits for a message box, returns its text and closes it.
        /// </summary>
        public static string MessageBoxText()
        {
            Form box = null;
            // The message box is matched by its type name rather than by its type.
            Until(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible)) != null);
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            box.Invoke(new Action(box.Close));
            return text;
        }

        public static T Field<T>(object owner, string name)
        {
            // Only fields declared on the owner's own runtime type are found; a missing name gives
            // null from GetField and so a NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }

    /// <summary>
    /// Test classes marked with the collection "program" share one ProgramFixture, created before
    /// their first test and disposed after their last.
    /// </summary>
    [CollectionDefinition("program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
