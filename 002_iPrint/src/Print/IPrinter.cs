/*
 * Printer contract whose operations take no arguments and each return a bool.
 */
using System.Web;
using iPrint.Net;

namespace iPrint.Print
{
    internal interface IPrinter
    {
        bool Install();

        bool UnInstall();

        bool RefreshStatus();

        bool PrintJob();

    }
}
