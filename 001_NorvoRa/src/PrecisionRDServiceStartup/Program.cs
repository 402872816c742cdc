/*
 * Starts the application only when no other process with the same executable name is running, then
 * runs the PreRDServiceAPP form on an STA thread with visual styles enabled.
 */
using System;
using System.Windows.Forms;
using PrecisionRDServiceHelper;
using System.Diagnostics;

namespace PrecisionRDServiceStartup
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            if (!IsAlreadyRunning())
            {
                Logger.WriteLog(3u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.ar());

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new NorvoRa.PreRDServiceAPP());
            }
        }

        /// <summary>
        /// Counts processes named after the entry assembly's file name without its extension. The
        /// count includes this process, so a count of 2 means another copy is running and returns
        /// true. If an exception occurs, it is logged and false is returned, so startup goes ahead.
        /// </summary>
        static bool IsAlreadyRunning()
        {
            bool isRunning = false;
            try
            {
                int _countOfRunningInstances = Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetEntryAssembly().Location)).Length;
                if (_countOfRunningInstances > 1)
                {
                    isRunning = true;
                    Logger.WriteLog(3u, Constant.COMMUNICATION_APPLICATION_HEADER, Strings.aS());
                }
                return isRunning;
            }
            catch (Exception _ex)
            {
                Logger.WriteLog(3u, Constant.COMMUNICATION_APPLICATION_HEADER, _ex.ToString());
                return isRunning;
            }
        }
    }
}
