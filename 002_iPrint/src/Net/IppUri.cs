/*
 * Parses a printer URI with System.Uri and rebuilds http/https and ipp forms of it. The
 * constructor records host, port, path and scheme, and sets Secure for https. When the path starts
 * with /ipp/, it takes the rest as the printer short name and builds a UNC-style name from it.
 * httpUri and ippUri then join the host with either /ipp/<short name> or the original path.
 */
using System;

namespace iPrint.Net
{
    public class IppUri
    {
        internal string OrgUri;
        internal string HostOrServerName;
        internal bool Secure;
        internal string PrinterShortName;
        internal string HttpPrinterName;
        private int Port;

        private string UriPath;

        private string Scheme;

        private string uri
        {
            get
            {
                return HostOrServerName + (String.IsNullOrEmpty(PrinterShortName) ? UriPath : "/ipp/" + PrinterShortName);
            }
        }

        public string httpUri
        {
            get
            {
                return (Secure ? "https://" : "http://") + uri;
            }
        }

        public string ippUri
        {
            get
            {
                return "ipp://" + uri;
            }
        }

        public IppUri(string uriString)
        {
            // Throws UriFormatException for a relative or malformed string, so no IppUri is built.
            Uri u = new Uri(uriString);
            this.HostOrServerName = u.Host;
            this.Port = u.Port;
            this.UriPath = u.LocalPath;
            this.Scheme = u.Scheme;

            if (this.Scheme.Equals("https"))
            {
                this.Secure = true;
            }
            else
            {
                this.Secure = false;
            }

            if (this.Scheme.Equals("ipp"))
            {
                this.Port = 631; // need to use port 631 for a ipp:// URI
            }

            if (!string.IsNullOrEmpty(this.UriPath) && UriPath.StartsWith("/ipp/"))
            {
                PrinterShortName = UriPath.Substring("/ipp/".Length);
                string hostName = (this.Secure ? "https://" : "http://") + u.GetComponents(
                   UriComponents.Host, UriFormat.UriEscaped);
                this.HttpPrinterName = "\\\\" + hostName + "\\" + PrinterShortName;
            }

            this.OrgUri = uriString;
        }
    }
}
