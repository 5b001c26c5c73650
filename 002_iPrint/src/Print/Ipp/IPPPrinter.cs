using iPrint.Net;
using iPrint.Net.Security;

namespace iPrint.Print.Ipp
{
    /// <summary>
    /// A printer on a print server, known by its ipp:// URI.
    /// </summary>
    public class IPPPrinter
    {
        internal PrinterNetInfo netInfo;

        internal HttpSecurity security;

        private iStatus _errorStatus;

        /// <summary>
        /// Outcome of the last status call; setting it settles PrinterStatus again.
        /// </summary>
        public iStatus ErrorStatus
        {
            get { return _errorStatus; }
            set
            {
                _errorStatus = value;
                RefreshStatus();
            }
        }

        public iPrinterStatus PrinterStatus { get; private set; }

        public string PrinterName { get; private set; }

        public string ServerName
        {
            get { return netInfo.ippUri.HostOrServerName; }
        }

        public string PrinterUri
        {
            get { return netInfo._sPrinterUri; }
        }

        /// <param name="printerUri">ipp:// URI of the printer</param>
        /// <param name="printerName">its name, or null to take it from the URI</param>
        public IPPPrinter(string printerUri, string printerName)
        {
            netInfo = new PrinterNetInfo();
            netInfo._sPrinterUri = printerUri;
            netInfo.ippUri = new IppUri(printerUri);
            PrinterName = printerName ?? netInfo.ippUri.PrinterShortName;
        }

        public void RefreshStatus()
        {
            switch (_errorStatus)
            {
                case iStatus.Success:
                    PrinterStatus = netInfo._isAcceptingJobs ? iPrinterStatus.PrinterReady : iPrinterStatus.PrinterNotReady;
                    break;
                case iStatus.AuthenticationFailed:
                    PrinterStatus = iPrinterStatus.PrinterAuthenticationFailed;
                    break;
                case iStatus.IPPClientNotAuthorized:
                    PrinterStatus = iPrinterStatus.PrinterNotAuthorized;
                    break;
                default:
                    PrinterStatus = iPrinterStatus.PrinterStatusNotAvailable;
                    break;
            }
        }
    }
}
