/*
 * Holds the proxy values parsed from a settings reply. Only Username starts as an empty string;
 * the other properties start null.
 */
using System;

namespace Networking
{
    internal class ProxySettings
    {
        public string Username { get; set; }

        public string ProxyEnable { get; set; }

        public string ProxyUsername { get; set; }

        public string Password { get; set; }

        public string ProxyIpAddress { get; set; }

        public string Port { get; set; }

        public ProxySettings()
        {
            Username = String.Empty;
        }
    }
}
