// Stand-in for the fingerprint scanner (a device) and its driver: not the real device, only
// what RDService calls. The scanner is connected while the folder named by the environment
// variable SCANNER_DIR exists; device.txt in it holds the model (first line) and the serial
// number (second line); a capture of finger N returns the bytes of N.bmp, or null when there is
// no such file.
using System;
using System.IO;

namespace ScannerDevice
{
    public static class FingerprintScanner
    {
        private static string Folder
        {
            get { return Environment.GetEnvironmentVariable("SCANNER_DIR") ?? String.Empty; }
        }

        public static bool IsConnected()
        {
            return Folder.Length > 0 && Directory.Exists(Folder);
        }

        public static string[] ReadIdentity()
        {
            return File.ReadAllLines(Path.Combine(Folder, "device.txt"));
        }

        public static byte[] Capture(int finger)
        {
            string file = Path.Combine(Folder, finger + ".bmp");
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }
    }
}
