/*
 * Example client of the three parts: signs in to a print server, lists its printers over REST and
 * IPP, shows their status, prints a document, downloads a driver package, then gets the server's
 * Azure AD settings and an access token.
 * Usage: mono Example.exe <server> [user password] [document]
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using iPrint.Net;
using iPrint.Print;
using iPrint.Print.Ipp;
using WinClientLogin;

namespace Example
{
    /// <summary>
    /// Wraps a file path as the iPrintFile that an IPPPrintJob prints, adding no members of its
    /// own.
    /// </summary>
    class Document : iPrintFile
    {
        public Document(string path) : base(path) { }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Example.exe <server> [user password] [document]");
                return 2;
            }
            // Two arguments mean server and document, three mean server, user and password, and
            // four mean all of them: "srv alice secret" gives user alice, password secret and no
            // document, while "srv doc.pdf" gives no user and document doc.pdf. Main blocks on Run
            // and returns its exit code.
            return Run(args[0], args.Length > 2 ? args[1] : null, args.Length > 2 ? args[2] : null,
                args.Length == 2 ? args[1] : args.Length > 3 ? args[3] : null).GetAwaiter().GetResult();
        }

        static void Show(string what, iReturnStatus status)
        {
            Console.WriteLine("{0}: {1}", what, status.Status);
        }

        static async Task<int> Run(string server, string user, string password, string document)
        {
            var context = new iPrintContext();
            var communicator = new iPrintCommunicator(context);

            if (user != null)
            {
                iReturnStatus login = await communicator.RESTServerLogin(server, user, password);
                Show("Sign in as " + user, login);
                // Only a sign-in that succeeded is kept in the context's profile for this server.
                if (login.IsSuccess)
                    context.SaveProfile(server, user, password);
            }

            Show("Check server", await communicator.RESTCheckServerMobileEnabled(server));

            var options = new ServerPrintingOptions();
            Show("Print options", await communicator.RESTGetPrintingOptions(server, options));
            // These fields are printed whether or not the call succeeded.
            Console.WriteLine("  copies {0}, media {1}, duplex {2}, color {3}", options.Copies, options.MediaType, options.Duplex, options.Color);

            var restPrinters = new List<IPPPrinter>();
            Show("Printers over REST", await communicator.RESTGetPrinterListFromServer(server, restPrinters));
            foreach (IPPPrinter printer in restPrinters)
                Console.WriteLine("  {0}  {1}", printer.PrinterName, printer.PrinterUri);

            var printers = new List<IPPPrinter>();
            Show("Printers over IPP", await communicator.IPPGetPrinterListFromServer(server, printers));
            foreach (IPPPrinter printer in printers)
            {
                // PrinterStatus is derived from ErrorStatus by RefreshStatus. Success gives Ready
                // or NotReady depending on whether the printer accepts jobs, AuthenticationFailed
                // and IPPClientNotAuthorized each have their own state, and any other outcome
                // gives StatusNotAvailable.
                iReturnStatus status = await communicator.IPPGetPrinterStatusAsync(printer);
                Console.WriteLine("  {0}: {1} ({2})", printer.PrinterName, printer.PrinterStatus, status.Status);
            }

            // Only a printer whose status call succeeded and which accepts jobs counts as ready.
            // Without one, both the print and the driver download below are skipped.
            IPPPrinter target = printers.FirstOrDefault(p => p.PrinterStatus == iPrinterStatus.PrinterReady);
            if (target != null && document != null)
            {
                // The carriage return rewrites one console line at each percentage, and the
                // WriteLine after the print ends that line.
                context.progressCallBack = percent => Console.Write("\r  sent {0}%", percent);
                var job = new IPPPrintJob { printDoc = new Document(document), printOption = new IPPPrintOption() };
                iReturnStatus printed = await communicator.PrintToPrinter(target, job);
                Console.WriteLine();
                Show("Print " + document + " on " + target.PrinterName, printed);
                Console.WriteLine("  job {0}, {1}, state {2}", job.JobId, job.JobUri, job.JobState);
            }
            // The driver package is fetched even when no document was given. The call is not
            // awaited and returns its status directly.
            if (target != null)
                Show("Driver package of " + target.PrinterName, communicator.DownloadDriverFile(target));

            var aad = new AadAuthentication();
            // A null config leaves out the tenant and client, and the status printed then gives
            // the reason.
            AadConfigs config = await aad.GetAadConfiguration(server);
            Console.WriteLine("Azure AD settings: {0}{1}", aad.LastStatus.Status,
                config == null ? "" : ", tenant " + config.TenantId + ", client " + config.ClientId);
            try
            {
                // The token may be null, in which case only the status is printed.
                AadAuthenticationResult token = await aad.AadAcquireAccessToken(server);
                Console.WriteLine("Access token: {0}{1}", aad.LastStatus.Status, token == null ? "" : ", for " + token.userName);
            }
            catch (Exception e)
            {
                // Without a cached sign-in MSAL signs in interactively, which needs a Windows browser.
                Console.WriteLine("Access token: {0}", e.Message);
            }
            // The exit code is 0 once the run ends, whatever statuses were shown.
            return 0;
        }
    }
}
