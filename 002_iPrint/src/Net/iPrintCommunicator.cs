/*
 * Keeps one communicator per iPrintContext and forwards each request to a REST service or an IPP
 * stack, both built from that same context. Callers get an instance from GetContextCommunicator,
 * which matches each stored context's LocalUser against the current Windows identity. They then
 * call REST methods for the server check, login, printer list, printer status and printing
 * options, or IPP methods for the printer list, status, printing and driver download. Two methods
 * run the async IPP calls through AsyncHelpers.RunSync, so synchronous callers get the
 * iReturnStatus directly.
 */
using iPrint.Net.Ipp;
using iPrint.Net.Rest;
using iPrint.Print;
using iPrint.Print.Ipp;
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading.Tasks;

namespace iPrint.Net
{
    public class iPrintCommunicator
    {
        private iPrintContext _context;
        /// <summary>
        /// Static, so one list is shared by every caller in the process, and entries are only ever
        /// added.
        /// </summary>
        private static List<iPrintCommunicator> listCommunicator = new List<iPrintCommunicator>();
        private RESTServices rest_service;
        private IPPStack ipp_stack;

        /// <summary>
        /// The REST service and the IPP stack receive the same context object as this communicator.
        /// </summary>
        public iPrintCommunicator(iPrintContext context)
        {
            _context = context;
            rest_service = new RESTServices(context);
            ipp_stack = new IPPStack(context);
        }

        public static iPrintCommunicator GetContextCommunicator()
        {
            iPrintCommunicator communicator = null;

            // The loop does not stop at the first match, so if several entries match the current
            // user, the last one is returned.
            foreach (var item in listCommunicator)
            {
                if (item._context.LocalUser == WindowsIdentity.GetCurrent().Name)
                    communicator = item;
            }

            // When nothing matched, the new communicator is added to the list, so a later call
            // finds it if its context's LocalUser equals the current identity name.
            if (communicator == null)
            {
                var context = new iPrintContext();
                communicator = new iPrintCommunicator(context);
                listCommunicator.Add(communicator);
            }

            return communicator;
        }

        public async Task<iReturnStatus> RESTCheckServerMobileEnabled(string hostAddressOrName)
        {
            iReturnStatus status = await rest_service.RESTCheckServer(hostAddressOrName);
            return status;
        }

        public async Task<iReturnStatus> RESTServerLogin(string hostAddressOrName, string username, string password)
        {
            iReturnStatus status = await rest_service.RESTLogin(hostAddressOrName, username, password);
            return status;
        }

        public async Task<iReturnStatus> RESTGetPrinterListFromServer(string hostAddressOrName, List<IPPPrinter> printerList)
        {
            iReturnStatus status = await rest_service.RESTGetPrinterList(hostAddressOrName, printerList);
            return status;
        }

        public async Task<iReturnStatus> RESTGetPrinterStatus(IPPPrinter printer)
        {
            iReturnStatus status = await rest_service.RESTGetPrinterStatus(printer);
            return status;
        }

        public async Task<iReturnStatus> RESTGetPrintingOptions(string hostAddressOrName, ServerPrintingOptions printingOptions)
        {
            iReturnStatus status = await rest_service.RESTGetPrintingOptions(hostAddressOrName, printingOptions);
            return status;
        }

        public async Task<iReturnStatus> IPPGetPrinterListFromServer(string hostAddressOrName, List<IPPPrinter> printerList)
        {
            iReturnStatus status = await ipp_stack.IppGetPrinterList(hostAddressOrName, printerList);
            return status;
        }

        public async Task<iReturnStatus> IPPGetPrinterStatusAsync(IPPPrinter printer)
        {
            iReturnStatus status = await ipp_stack.IPPGetPrinterStatus(printer);
            return status;
        }

        public iReturnStatus IPPGetPrinterStatus(IPPPrinter printer)
        {
            // Blocks the calling thread until the async IPP status request finishes.
            iReturnStatus status = AsyncHelpers.RunSync(() => ipp_stack.IPPGetPrinterStatus(printer));
            return status;
        }

        public async Task<iReturnStatus> PrintToPrinter(IPPPrinter printer, IPPPrintJob printJob)
        {
            var status = await ipp_stack.IPPPrintJob(printer, printJob);
            return status;
        }

        public iReturnStatus DownloadDriverFile(IPPPrinter printer)
        {
            // The driver download is awaited synchronously in the same way, so this call blocks
            // until the IPP stack returns.
            iReturnStatus status = AsyncHelpers.RunSync(() => ipp_stack.IPPDownloadDriverFile(printer));
            return status;
        }
    }
}
