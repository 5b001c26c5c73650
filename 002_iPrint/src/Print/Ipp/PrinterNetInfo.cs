/*
 * Collects a printer's network address, descriptive strings, state, capability flags and driver
 * information in internal fields.
 */
using iPrint.Net;
using iPrint.Print;

namespace iPrint.Print.Ipp
{
    /// <summary>
    /// Printer network info
    /// </summary>
    public class PrinterNetInfo
    {
        internal IppUri ippUri;
        internal string _sPrinterUri;
        internal string _printerLocation;
        internal string _printerDescription;
        internal string _gatewayCommand;
        internal string _printerMakeModel;

        /// <summary>
        /// The printer state and state reason are stored as short codes, not enums.
        /// </summary>
        internal short _printerState;
        internal short _printerStateReason;
        internal bool _isAcceptingJobs;
        internal int _jobCount;
        internal long _lastStatusCheckTime;

        internal bool _isSecurePrinter;
        internal bool _isWalkupEnabled;
        internal bool _isEmailEnabled;
        internal bool _isDirectPrinter;
        internal bool _isColorSupported;
        internal int _userRoleOnServer;
        internal bool _colorSupported;
        internal bool _duplexSupported;

        internal PrinterDriverInfo driverInfo;

        /// <summary>
        /// The driver info is created here, so it is never null after construction, while the other
        /// reference fields start null.
        /// </summary>
        public PrinterNetInfo()
        {
            driverInfo = new PrinterDriverInfo();
        }
    }

}
