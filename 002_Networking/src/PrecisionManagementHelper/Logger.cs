using System;
using System.IO;

namespace PrecisionManagementHelper
{
    public enum LogMsgType
    {
        Info = 1,
        Warning = 2,
        Error = 3
    }

    /// <summary>
    /// Appends log lines to MgtApp.log beside the program while the log switch is on. Nothing here
    /// throws to its caller.
    /// </summary>
    public static class Logger
    {
        public const string LOG_MGT_APP_HEADER = "MgtApp";
        public const string LOG_MGT_SERVICE_HEADER = "MgtService";

        private static readonly object s_sync = new object();
        private static int s_logStatus = 1;

        /// <summary>
        /// Takes the log switch: 0 turns logging off.
        /// </summary>
        public static void readRegistry(int logStatus)
        {
            s_logStatus = logStatus;
        }

        public static void WriteLog(LogMsgType type, string header, string text)
        {
            try
            {
                if (s_logStatus != 0)
                {
                    lock (s_sync)
                    {
                        File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MgtApp.log"),
                            string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}: {3}{4}", DateTime.Now, type, header, text, Environment.NewLine));
                    }
                }
            }
            catch
            {
            }
        }

        public static void WriteEventLog(string text)
        {
            WriteLog(LogMsgType.Error, "EventLog", text);
        }
    }
}
