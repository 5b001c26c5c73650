/*
 * Keeps application-wide settings in static fields that are created on first use of Globals: the
 * install path, the proxy switch and URL that each HTTP request reads when it connects, and a
 * CommonConfiguration.
 */
using System;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using iPrint.Helper;

namespace iPrint
{
    public class Configuration
    {
        private String _proxyUrl;

        public String iPrintInstalledPath { get; set; }
        internal Boolean UseProxy { get; set; }
        internal String ProxyUrl
        {
            get { return _proxyUrl; }
            set { _proxyUrl = value; }
        }

        /// <summary>
        /// Default Configuration constructor
        /// </summary>
        public Configuration()
        {
            iPrintInstalledPath = "C:\\Program Files\\Novell\\iPrint";
            // Proxy use stays off unless changed, and ProxyUrl is read only when UseProxy is true.
            UseProxy = false;
            ProxyUrl = "";
        }
    }

    public class Globals
    {
        public static Configuration config = new Configuration();
        public static CommonConfiguration commonConfig = new CommonConfiguration();
        public bool Test(String str)
        {
            return true;
        }
    }
}
