/*
 * Holds format strings for the server's REST and IPP addresses: {0} takes the host address or
 * name, and {1} takes the printer name.
 */
namespace iPrint.Net
{
    class iPrintDefs
    {
        internal const string sRESTUriLogin = @"https://{0}/iprint/v2/login";
        internal const string sRESTUriPrinterList = @"https://{0}/iprint/v2/printers";
        internal const string sRESTUriPrinter = @"https://{0}/iprint/v2/printers/{1}";
        internal const string sRESTUriPrintingOptions = @"https://{0}/iprint/config";

        internal const string sIPPUriPrinterList = @"ipp://{0}/ipp/IppSrvr";
    } // end of class iPrintDefs
} // end of namespace iPrint.Net
