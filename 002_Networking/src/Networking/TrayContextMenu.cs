/*
 * Builds the tray's one-item context menu. Clicking the item opens a ProxySetup form modally and
 * keeps it in proxysetupobj, which the form's FormClosed handler clears again.
 */
using PrecisionManagementApp;
using Strings;
using System;
using System.Windows.Forms;
namespace Networking
{
    internal class TrayContextMenu
    {
        private ProxySetup proxysetupobj;
        public ContextMenuStrip BuildTrayMenu()
        {
            ContextMenuStrip menuStrip = new ContextMenuStrip();
            ToolStripMenuItem menuItem = new ToolStripMenuItem();
            menuItem.Text = StringPool.GetString0();
            menuItem.Click += new EventHandler(MenuItem_Click);
            menuStrip.Items.Add(menuItem);
            return menuStrip;
        }
        private void ProxySetup_FormClosed(object sender, EventArgs e)
        {
            proxysetupobj = null;
        }
        private void MenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (proxysetupobj == null)
                {
                    proxysetupobj = new ProxySetup();
                    proxysetupobj.FormClosed += new FormClosedEventHandler(ProxySetup_FormClosed);
                    // ShowDialog blocks until the form closes, and by then FormClosed has already
                    // set the field back to null. Any exception here is swallowed with no log or
                    // message.
                    proxysetupobj.ShowDialog();
                }
                else
                {
                    proxysetupobj.BringToFront();
                    proxysetupobj.WindowState = FormWindowState.Normal;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
