/*
 * Integration tests drive iPrintCommunicator against a print server on localhost through server
 * checks, sign-in, REST and IPP printer lists, status queries with their cache, secure printers,
 * printing and driver download. Each test builds a fresh communicator, optionally with a saved
 * profile for the host, and finds printers by name through the IPP list. Results are read from
 * iReturnStatus and from the printer's netInfo fields. The expected data has LobbyLaser open,
 * HRColor secure and Finance stopped and refused to alice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using iPrint.Net;
using iPrint.Print;
using iPrint.Print.Ipp;
using Xunit;

namespace iPrint.Tests
{
    // Against the stand-in print server (stubs/printserver.sh start) and its sample data.
    public class PrintServerTests
    {
        const string Host = "localhost";

        /// <summary>
        /// With a user, SaveProfile stores credentials for Host so requests run as that user;
        /// without one, the communicator is anonymous.
        /// </summary>
        static iPrintCommunicator Communicator(string user = null, string password = null)
        {
            var context = new iPrintContext();
            if (user != null)
                context.SaveProfile(Host, user, password);
            return new iPrintCommunicator(context);
        }

        /// <summary>
        /// Single throws if the name is absent or appears twice in the list.
        /// </summary>
        static async Task<IPPPrinter> Printer(iPrintCommunicator communicator, string name)
        {
            var printers = new List<IPPPrinter>();
            await communicator.IPPGetPrinterListFromServer(Host, printers);
            return printers.Single(p => p.PrinterName == name);
        }

        [Fact]
        public void J4_OneCommunicatorPerAccountAndProfileNotifications()
        {
            // GetContextCommunicator returns the same instance on every call.
            Assert.Same(iPrintCommunicator.GetContextCommunicator(), iPrintCommunicator.GetContextCommunicator());

            var context = new iPrintContext();
            var changed = new List<string>();
            context.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            context.SaveProfile("print01", "alice", "pw");
            Assert.True(context.Authenticated);
            Assert.Equal("alice@print01", context.UserDisplayName);
            // The first SaveProfile raises these three notifications in this order; the four
            // profile calls together raise twelve.
            Assert.Equal(new[] { "UserName", "UserDisplayName", "Authenticated" }, changed);

            // An empty password drops authentication and clears UserName.
            context.SaveProfile("print01", "alice", "");
            Assert.False(context.Authenticated);
            Assert.Equal("", context.UserName);
            context.SaveProfile("print01", "alice", "pw");
            context.RemoveProfile();
            Assert.Equal("", context.Server);
            Assert.Equal(12, changed.Count);
        }

        [Fact]
        public async Task J5_CheckServer()
        {
            Assert.True((await Communicator().RESTCheckServerMobileEnabled(Host)).IsSuccess);
            // A null host yields a Failure status rather than an exception.
            Assert.Equal(iStatus.Failure, (await Communicator().RESTCheckServerMobileEnabled(null)).Status);
        }

        [Fact]
        public async Task J6_SignIn()
        {
            Assert.True((await Communicator().RESTServerLogin(Host, "alice", "alice-secret")).IsSuccess);
            // A wrong password reports AuthenticationFailed; an empty one must fail, but its exact
            // status is not pinned.
            Assert.Equal(iStatus.AuthenticationFailed, (await Communicator().RESTServerLogin(Host, "alice", "wrong")).Status);
            Assert.False((await Communicator().RESTServerLogin(Host, "alice", "")).IsSuccess);
        }

        [Fact]
        public async Task J7_PrinterListOverRest()
        {
            var printers = new List<IPPPrinter>();
            // Signed in, the list includes the secure HRColor, and netInfo carries its secure flag
            // and location.
            Assert.True((await Communicator("alice", "alice-secret").RESTGetPrinterListFromServer(Host, printers)).IsSuccess);
            Assert.Equal(new[] { "LobbyLaser", "HRColor" }, printers.Select(p => p.PrinterName));
            Assert.True(printers[1].netInfo._isSecurePrinter);
            Assert.Equal("HR office", printers[1].netInfo._printerLocation);

            printers.Clear();
            // Anonymously, only the open printer is listed.
            await Communicator().RESTGetPrinterListFromServer(Host, printers);
            Assert.Equal(new[] { "LobbyLaser" }, printers.Select(p => p.PrinterName));
        }

        [Fact]
        public async Task J7_WrongCredentialsStillListTheOpenPrinters()
        {
            var printers = new List<IPPPrinter>();
            // Status and Result are independent: bad credentials set AuthenticationFailed while
            // Result stays N_SUCCESS and the open printers are still returned.
            iReturnStatus status = await Communicator("alice", "wrong").RESTGetPrinterListFromServer(Host, printers);
            Assert.Equal(iStatus.AuthenticationFailed, status.Status);
            Assert.Equal(iResult.N_SUCCESS, status.Result);
            Assert.Equal(new[] { "LobbyLaser" }, printers.Select(p => p.PrinterName));
        }

        [Fact]
        public async Task J8_PrinterDetailsOverRest()
        {
            // A printer built from a URI alone is filled in by RESTGetPrinterStatus; an unknown
            // printer name yields IncompatibleServer.
            var printer = new IPPPrinter("ipp://localhost/ipp/Finance", null);
            Assert.True((await Communicator().RESTGetPrinterStatus(printer)).IsSuccess);
            Assert.Equal("Finance only", printer.netInfo._printerDescription);

            var unknown = new IPPPrinter("ipp://localhost/ipp/NoSuchPrinter", null);
            Assert.Equal(iStatus.IncompatibleServer, (await Communicator().RESTGetPrinterStatus(unknown)).Status);
        }

        [Fact]
        public async Task J9_PrintingOptions()
        {
            var options = new ServerPrintingOptions();
            // Options come from the server: 2 copies, Letter paper and PDF conversion on.
            Assert.True((await Communicator().RESTGetPrintingOptions(Host, options)).IsSuccess);
            Assert.Equal(2, options.Copies);
            Assert.Equal(PrintPaperSize.LETTER, options.MediaType);
            Assert.True(options.Convert2pdf);
        }

        [Fact]
        public async Task J10_PrinterListOverIpp()
        {
            var printers = new List<IPPPrinter>();
            Assert.True((await Communicator().IPPGetPrinterListFromServer(Host, printers)).IsSuccess);
            Assert.Equal(new[] { "LobbyLaser", "HRColor", "Finance" }, printers.Select(p => p.PrinterName));
            // The IPP list returns all three printers, unlike REST, and fills each URI and
            // ServerName from the host.
            Assert.Equal("ipp://localhost/ipp/HRColor", printers[1].PrinterUri);
            Assert.Equal(Host, printers[1].ServerName);
        }

        [Fact]
        public async Task J11_PrinterStatusOverIppAndItsCache()
        {
            iPrintCommunicator communicator = Communicator();
            IPPPrinter printer = await Printer(communicator, "LobbyLaser");
            // The synchronous query fills status, make and model, and the duplex and walk-up
            // flags.
            Assert.True(communicator.IPPGetPrinterStatus(printer).IsSuccess);
            Assert.Equal(iPrinterStatus.PrinterReady, printer.PrinterStatus);
            Assert.Equal("Generic PCL Laser", printer.netInfo._printerMakeModel);
            Assert.True(printer.netInfo._duplexSupported && printer.netInfo._isWalkupEnabled);

            // A query right after the previous one is served from the cache, so the hand-cleared
            // flag stays false; moving _lastStatusCheckTime 31 seconds back forces a fresh query
            // that restores it.
            printer.netInfo._isAcceptingJobs = false;
            Assert.True((await communicator.IPPGetPrinterStatusAsync(printer)).IsSuccess);
            Assert.False(printer.netInfo._isAcceptingJobs);
            printer.netInfo._lastStatusCheckTime = DateTime.Now.AddSeconds(-31).ToFileTime();
            await communicator.IPPGetPrinterStatusAsync(printer);
            Assert.True(printer.netInfo._isAcceptingJobs);

            IPPPrinter stopped = await Printer(communicator, "Finance");
            await communicator.IPPGetPrinterStatusAsync(stopped);
            // The stopped Finance printer maps to PrinterNotReady.
            Assert.Equal(iPrinterStatus.PrinterNotReady, stopped.PrinterStatus);
        }

        [Fact]
        public async Task J11_SecurePrinterSwitchesToHttpsWithBasicCredentials()
        {
            iPrintCommunicator signedIn = Communicator("alice", "alice-secret");
            IPPPrinter printer = await Printer(signedIn, "HRColor");
            // Signed in, the secure printer's query succeeds and records user role 1 and the
            // server's realm in printer.security.
            Assert.True((await signedIn.IPPGetPrinterStatusAsync(printer)).IsSuccess);
            Assert.True(printer.netInfo._isSecurePrinter);
            Assert.Equal(1, printer.netInfo._userRoleOnServer);
            Assert.Equal("PrintServer", printer.security.Realm);

            iPrintCommunicator anonymous = Communicator();
            printer = await Printer(anonymous, "HRColor");
            // Without credentials, the failure shows both in the returned status and in
            // PrinterStatus.
            Assert.Equal(iStatus.AuthenticationFailed, (await anonymous.IPPGetPrinterStatusAsync(printer)).Status);
            Assert.Equal(iPrinterStatus.PrinterAuthenticationFailed, printer.PrinterStatus);
        }

        [Fact]
        public async Task J12_PrintADocument()
        {
            string path = Path.Combine(Path.GetTempPath(), "j12-document.txt");
            // 2000 lines of 13 bytes give 26000 bytes, enough for progress to be reported more
            // than once.
            File.WriteAllText(path, string.Concat(Enumerable.Repeat("line of text\n", 2000)));
            var context = new iPrintContext();
            var progress = new List<int>();
            // progressCallBack receives percentages; the last must be 100, and there must be more
            // than one call.
            context.progressCallBack = percent => progress.Add(percent);
            var communicator = new iPrintCommunicator(context);
            IPPPrinter printer = await Printer(communicator, "LobbyLaser");
            var job = new IPPPrintJob { printDoc = new iPrintFile(path), printOption = new IPPPrintOption() };

            Assert.True((await communicator.PrintToPrinter(printer, job)).IsSuccess);
            // JobUri is the printer URI plus "/jobs/" and the id, and JobState 3 is the IPP
            // pending state.
            Assert.True(job.JobId > 0);
            Assert.Equal("ipp://localhost/ipp/LobbyLaser/jobs/" + job.JobId, job.JobUri);
            Assert.Equal(3, job.JobState);
            Assert.Equal(100, progress.Last());
            Assert.True(progress.Count > 1);

            // A document that another program holds open for reading prints as well.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.True((await communicator.PrintToPrinter(printer, job)).IsSuccess);
        }

        [Fact]
        public async Task J12_MistakesAreRefused()
        {
            iPrintCommunicator communicator = Communicator("alice", "alice-secret");
            IPPPrinter finance = await Printer(communicator, "Finance");
            // A nonexistent file gives Failure; an existing file sent to Finance as alice gives
            // IPPClientNotAuthorized, mapped from IPP code 0x0403.
            var missing = new IPPPrintJob { printDoc = new iPrintFile("/no/such/document.txt") };
            Assert.Equal(iStatus.Failure, (await communicator.PrintToPrinter(finance, missing)).Status);

            string path = Path.Combine(Path.GetTempPath(), "j12-refused.txt");
            File.WriteAllText(path, "not for alice");
            var job = new IPPPrintJob { printDoc = new iPrintFile(path) };
            Assert.Equal(iStatus.IPPClientNotAuthorized, (await communicator.PrintToPrinter(finance, job)).Status);
        }

        [Fact]
        public async Task J13_DownloadDriverPackage()
        {
            iPrintCommunicator communicator = Communicator();
            IPPPrinter printer = await Printer(communicator, "LobbyLaser");
            await communicator.IPPGetPrinterStatusAsync(printer);

            // The download runs synchronously, saves the package under DriverTempDir, records its
            // path in _pkgFileAndPath and marks the install type as a printer driver.
            Assert.True(communicator.DownloadDriverFile(printer).IsSuccess);
            string file = printer.netInfo.driverInfo._pkgFileAndPath;
            Assert.StartsWith(Globals.commonConfig.DriverTempDir, file);
            Assert.StartsWith("Driver package of LobbyLaser", File.ReadAllText(file));
            Assert.Equal(IPPInstallType.INSTALL_TYPE_PRINTER_DRIVER, printer.netInfo.driverInfo._installType);

            // Pointing _driverUri at a path the server lacks makes the download report Failure.
            printer.netInfo.driverInfo._driverUri = "ipp://localhost/ipp/LobbyLaser/no-such-driver";
            Assert.Equal(iStatus.Failure, communicator.DownloadDriverFile(printer).Status);
        }
    }
}
