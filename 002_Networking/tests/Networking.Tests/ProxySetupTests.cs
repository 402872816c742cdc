/*
 * Drives the running program's proxy setup dialog from the test thread. Open clicks the tray
 * icon's first menu item and waits for the dialog; Save fills the fields and clicks OK. Each test
 * then checks the message shown and the settings the program keeps, read through Kept. Controls
 * are reached by field name, and changes run through Invoke or BeginInvoke on the UI thread.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml.Linq;
using PrecisionManagementApp;
using PrecisionManagementHelper;
using Xunit;
using static Networking.Tests.ProgramFixture;

namespace Networking.Tests
{
    /// <summary>
    /// The proxy setup dialog, opened from the tray menu's item.
    /// </summary>
    [Collection("program")]
    public class ProxySetupTests
    {
        /// <summary>
        /// Takes the shared collection fixture; the helpers reach the running program through
        /// ProgramFixture's static members instead of this parameter.
        /// </summary>
        public ProxySetupTests(ProgramFixture program)
        {
        }

        private static ProxySetup Open()
        {
            // The item brings a dialog still open to the front instead of opening another.
            Until(() => !Application.OpenForms.OfType<ProxySetup>().Any());
            // The empty Invoke returns only after the UI thread has handled the work queued before
            // it, so the menu is read in a settled state.
            App.Invoke(new Action(() => { }));
            ContextMenuStrip menu = Field<NotifyIcon>(App, "notifyIcon").ContextMenuStrip;
            // BeginInvoke queues the click without waiting for its handler, which shows the
            // dialog, so the test thread stays free to poll for that dialog.
            App.BeginInvoke(new Action(menu.Items[0].PerformClick));
            // Mono shows the dialog before its Load handler selects an option from the settings;
            // the empty Invoke then waits for the rest of that handler on the UI thread.
            ProxySetup dialog = Window<ProxySetup>(w => Field<ComboBox>(w, "comboBox_Option").SelectedIndex >= 0);
            dialog.Invoke(new Action(() => { }));
            return dialog;
        }

        private static string Text(ProxySetup dialog, string box)
        {
            return Field<Control>(dialog, box).Text;
        }

        /// <summary>
        /// Fills the dialog as the user does and clicks OK; returns the message it shows.
        /// </summary>
        private static string Save(ProxySetup dialog, string option, string user, string password, string address, string port)
        {
            dialog.Invoke(new Action(() =>
            {
                ComboBox combo = Field<ComboBox>(dialog, "comboBox_Option");
                // If the list does not hold the option, FindStringExact gives -1, which leaves no
                // option selected.
                combo.SelectedIndex = combo.FindStringExact(option);
                Field<TextBox>(dialog, "textBox_UserName").Text = user;
                Field<TextBox>(dialog, "textBox_Password").Text = password;
                Field<TextBox>(dialog, "textBox_IpAddress").Text = address;
                Field<TextBox>(dialog, "textBox_PortNumber").Text = port;
            }));
            // The click is queued so that MessageBoxText can wait for and read the message box
            // that the OK handler shows.
            dialog.BeginInvoke(new Action(Field<Button>(dialog, "button_Ok").PerformClick));
            return MessageBoxText();
        }

        [Fact]
        public void ProxyDialog_SavesTheSettingsWithTheirPasswordEncrypted_AndLoadsThemBack()
        {
            ProxySetup dialog = Open();
            Assert.Equal(Constants.g_clsProxyConfiguredSuccessfully, Save(dialog, "Enable", "alice", "s3cret", "proxy.local", "3128"));
            XElement kept = Kept().Element("ProxyRequest");

            dialog = Open();
            string[] shown = { Text(dialog, "comboBox_Option"), Text(dialog, "textBox_UserName"), Text(dialog, "textBox_Password"), Text(dialog, "textBox_IpAddress"), Text(dialog, "textBox_PortNumber") };
            dialog.Invoke(new Action(dialog.Close));

            Assert.Equal("alice", (string)kept.Element("Username"));
            // The stored password must differ from the typed one and contain only uppercase hex
            // digits, while the reopened dialog shows it as "s3cret" again.
            Assert.NotEqual("s3cret", (string)kept.Element("Password"));
            Assert.Matches("^[0-9A-F]+$", (string)kept.Element("Password"));
            Assert.Equal(new[] { "Enable", "alice", "s3cret", "proxy.local", "3128" }, shown);
        }

        [Fact]
        public void ProxyDialog_Disabled_ClearsEveryStoredField()
        {
            ProxySetup dialog = Open();
            Assert.Equal(Constants.g_clsProxyConfiguredSuccessfully, Save(dialog, "Disable", "bob", "pw", "proxy.local", "3128"));
            XElement kept = Kept().Element("ProxyRequest");

            Assert.Equal("Disable", (string)kept.Element("ProxyEnable"));
            // With Disable chosen, the four stored fields become "0" whatever the user typed; e.g.
            // bob and pw are not kept.
            Assert.Equal(new[] { "0", "0", "0", "0" }, new[] { "Username", "Password", "IpAddress", "Port" }.Select(n => (string)kept.Element(n)));
        }

        [Fact]
        public void ProxyDialog_WithAStoredOptionThatItDoesNotOffer_SelectsTheDefault_AndSavesIt()
        {
            using (WebClient client = new WebClient())
            {
                // Writes the stored settings directly through the program's service port, using
                // the option Maybe, which the dialog's list does not offer.
                client.UploadString("http://localhost:" + ServicePort + "/ProxySetup", "<ProxyDocument><ProxyRequest ProxyEnable=\"Maybe\" Username=\"0\" Password=\"0\" IpAddress=\"0\" Port=\"0\"/></ProxyDocument>");
            }
            ProxySetup dialog = Open();

            // The dialog falls back to Constants.g_clsOption, and OK then saves that fallback in
            // place of Maybe.
            Assert.Equal(Constants.g_clsOption, Text(dialog, "comboBox_Option"));
            dialog.BeginInvoke(new Action(Field<Button>(dialog, "button_Ok").PerformClick));
            Assert.Equal(Constants.g_clsProxyConfiguredSuccessfully, MessageBoxText());
            Assert.Equal(Constants.g_clsOption, (string)Kept().Element("ProxyRequest").Element("ProxyEnable"));
        }

        [Fact]
        public void ProxyDialog_WhenThePasswordCannotBeEncrypted_SavesNothing()
        {
            XElement before = Kept();
            ProxySetup dialog = Open();

            // A 2100-character password fails encryption: the dialog reports
            // g_clsProxyConfigFailed and then closes, and the stored settings still equal those
            // read before.
            Assert.Equal(Constants.g_clsProxyConfigFailed, Save(dialog, "Enable", "carol", new string('p', 2100), "proxy.local", "3128"));
            Until(() => !dialog.Visible);
            Assert.Equal(before.ToString(), Kept().ToString());
        }

        /// <summary>
        /// Each case fails one check: no address, an address of three dotted parts, or a port
        /// containing a letter. The dialog stays open and nothing is stored.
        /// </summary>
        [Theory]
        [InlineData("", "8080", Constants.g_clsEnterProxyIP)]
        [InlineData("10.0.1", "8080", Constants.g_clsinvalidIpAddress)]
        [InlineData("proxy.local", "80a", Constants.g_clsInvalidProxyPort)]
        public void ProxyDialog_RefusesAnIncompleteAddress_AndStaysOpen(string address, string port, string message)
        {
            XElement before = Kept();
            ProxySetup dialog = Open();

            Assert.Equal(message, Save(dialog, "Enable", "", "", address, port));
            Assert.True(dialog.Visible);
            // Closing the dialog matters because Open waits until no proxy dialog is open before
            // clicking the menu item.
            dialog.Invoke(new Action(dialog.Close));
            Assert.Equal(before.ToString(), Kept().ToString());
        }
    }
}
