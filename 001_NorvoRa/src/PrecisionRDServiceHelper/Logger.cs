using System;
using System.IO;

namespace PrecisionRDServiceHelper
{
    /// <summary>
    /// Appends log lines to RDService.log beside the program. Nothing here throws to its caller.
    /// </summary>
    public static class Logger
    {
        private static readonly object s_sync = new object();
        private static readonly string[] s_types = { "", "INFO", "WARNING", "ERROR" };
        private static int s_port;

        /// <summary>
        /// Takes the listening port, which every later line names.
        /// </summary>
        public static void readRegistry(int port)
        {
            s_port = port;
        }

        public static void WriteLog(uint type, string header, string text)
        {
            try
            {
                lock (s_sync)
                {
                    File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RDService.log"),
                        string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} port {3}: {4}{5}", DateTime.Now, s_types[type], header, s_port, text, Environment.NewLine));
                }
            }
            catch
            {
            }
        }

        public static void WriteEventLog(string text)
        {
            WriteLog(3u, "EventLog", text);
        }
    }
}
