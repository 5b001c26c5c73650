/*
 * Printer status codes with explicit values 0 to 4; PrinterReady is zero, the default.
 */
namespace iPrint.Print.Ipp
{
    public enum iPrinterStatus{
         PrinterReady = 0,
         PrinterNotReady = 1,
         PrinterAuthenticationFailed = 2,
         PrinterNotAuthorized = 3,
         PrinterStatusNotAvailable = 4
    }
}
