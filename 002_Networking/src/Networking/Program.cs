/*
 * Starts the tray application only if no other process with this executable's name is running.
 * Main asks IsAlreadyRunning, and when it returns false it logs a start entry, sets the WinForms
 * rendering defaults and runs PreMgtApp on this STA thread until that form closes.
 */
using PrecisionManagementApp;
using PrecisionManagementHelper;
using Strings;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Networking
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (!IsAlreadyRunning())
            {
                Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString55());
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new PreMgtApp());
            }
        }

        /// <summary>
        /// Avoid the second instance initialisation.
        /// </summary>
        /// <returns>true - if process exists, false - none.</returns>
        static bool IsAlreadyRunning()
        {
            bool isRunning = false;
            try
            {
                // The lookup counts this process too, so two running copies give a Length of 2 and
                // the new copy exits. If the lookup throws, the catch logs the error and returns
                // false, so startup goes on.
                if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Length > 1)
                {
                    isRunning = true;
                    Logger.WriteLog(LogMsgType.Info, Logger.LOG_MGT_APP_HEADER, StringPool.GetString56());
                }

                return isRunning;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, ex.ToString());
                return isRunning;
            }
        }
    }
}
