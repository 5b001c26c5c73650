/*
 * Declares the JSON contracts for the print server's REST replies and the calls that fetch them.
 * Each RESTServices method formats a URI from the iPrintDefs templates, wraps it in an IppUri and
 * sends it through a RESTRequest. When ExecuteRequest reports N_SUCCESS, the method takes the
 * RESTResponse from GetResponse and copies its contents into the caller's object. The type handed
 * to ExecuteRequest has to match the DTO that the later populate method casts to. Results come
 * back as an iReturnStatus, and a failed population changes it to RESTError.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


using iPrint.Logging;
using iPrint.Net.Security;

namespace iPrint.Net.Rest
{
    /// <summary>
    /// Maps one printer object of the REST reply. Each DataMember name is the JSON key, so JSON
    /// "name" fills printerName and "uri" fills printerUri. Members absent from the JSON keep their
    /// defaults, so missing flags read as false.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class RESTPrinterV2Dto
    {
        [System.Runtime.Serialization.DataMember(Name = "name")]
        public string printerName { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "uri")]
        public string printerUri { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "location")]
        public string location { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "description")]
        public string description { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "secure")]
        public bool secure { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "walkupEnabled")]
        public bool walkupEnabled { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "emailEnabled")]
        public bool emailEnabled { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "directPrinter")]
        public bool directPrinter { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "colorSupported")]
        public bool colorSupported { get; set; }
    }

    /// <summary>
    /// Server configuration reply. RestPopulatePrintingOptions reads only globalPrintOptions, which
    /// comes from the JSON key globalPrintingOptions.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class RESTServerConfigDto
    {
        [System.Runtime.Serialization.DataMember(Name = "emailEnabled")]
        public bool emailEnabled { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "globalPrintingOptions")]
        public RESTGlobalPrintingOptionsDto globalPrintOptions { get; set; }
    }

    /// <summary>
    /// Server-wide print defaults. mediaType arrives as text and is converted to a PrintPaperSize
    /// by name when copied, and copies stays 0 if its key is absent.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class RESTGlobalPrintingOptionsDto
    {
        [System.Runtime.Serialization.DataMember(Name = "color")]
        public bool Color { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "convert2pdf")]
        public bool Convert2pdf { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "copies")]
        public int Copies { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "duplex")]
        public bool Duplex { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "landscapeMode")]
        public bool LandscapeMode { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "mediaType")]
        public string MediaType { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "printMailBody")]
        public bool PrintMailBody { get; set; }
        [System.Runtime.Serialization.DataMember(Name = "versionStr")]
        public string VersionStr { get; set; }
    }

    internal class RESTServices
    {
        /// <summary>
        /// Passed to the printer-list and printer-status requests; the check, login and
        /// printing-options requests are built with null instead.
        /// </summary>
        iPrintContext _context;

        public RESTServices(iPrintContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Probes a server by requesting the printer-list URI with no context, no security settings
        /// and no response type, so only the returned status matters. An empty or null host fails
        /// before any request is made.
        /// </summary>
        internal async Task<iReturnStatus> RESTCheckServer(string hostAddressOrName)
        {
            if (String.IsNullOrEmpty(hostAddressOrName))
            {
                Logger.Error("RESTCheckServer() : Host address or name is empty");
                return iReturnStatus.ErrorStatus();
            }

            // The host, such as an IP address or server name, fills the {0} slot of the template.
            string uriString = System.String.Format(iPrintDefs.sRESTUriPrinterList, hostAddressOrName);
            IppUri uri = new IppUri(uriString);

            HttpSecurity security = null;

            // security is passed by ref, so RESTRequest can assign a value to it.
            RESTRequest restRequest = new RESTRequest(null, uri, ref security);
            iReturnStatus returnStatus = await restRequest.ExecuteRequest(null);

            return (returnStatus);
        }

        /// <summary>
        /// Sends the credentials to the login endpoint without parsing a response body. An empty or
        /// null host fails first.
        /// </summary>
        internal async Task<iReturnStatus> RESTLogin(string hostAddressOrName, string username, string password)
        {
            if (String.IsNullOrEmpty(hostAddressOrName))
            {
                Logger.Error("RESTLogin() : Host address or name is empty");
                return iReturnStatus.ErrorStatus();
            }

            string uriString = System.String.Format(iPrintDefs.sRESTUriLogin, hostAddressOrName);
            IppUri uri = new IppUri(uriString);

            HttpSecurity security = new HttpSecurity();

            // Check for HTTPS security 
            if (uri.Secure)
            {
                // SSL wire protocol and a basic authentication challenge are set only when IppUri
                // reports the address as secure; otherwise the HttpSecurity keeps its constructed
                // values.
                security.WireProtocolType = HTTPSecurityWireProtocolEnum.SECURITY_WIRE_PROTOCOL_SSL;
                security.AuthChallengeType = HTTPAuthChallengeEnum.AUTH_CHALLENGE_BASIC;
            }

            RESTRequest restRequest = new RESTRequest(null, uri, ref security);
            // Credentials are attached to the request before ExecuteRequest runs it.
            restRequest.AddLoginCredential(username, password);

            iReturnStatus returnStatus = await restRequest.ExecuteRequest(null);

            return (returnStatus);
        }

        /// <summary>
        /// Fetches all printers of a host and appends them to printerList. A null list fails up
        /// front, but the host string is not checked here.
        /// </summary>
        internal async Task<iReturnStatus> RESTGetPrinterList(string hostAddressOrName, List<Print.Ipp.IPPPrinter> printerList)
        {
            if (printerList == null)
            {
                Logger.Error("RESTGetPrinterList() : Printer list null");
                return iReturnStatus.ErrorStatus();
            }

            string printerListUri = System.String.Format(iPrintDefs.sRESTUriPrinterList, hostAddressOrName);
            IppUri restUri = new IppUri(printerListUri);
            
            HttpSecurity security = null;

            RESTRequest restRequest = new RESTRequest(_context, restUri, ref security);
            // Requests the array type so that RestPopulatePrinterList can cast responseObject to
            // RESTPrinterV2Dto[].
            iReturnStatus returnStatus = await restRequest.ExecuteRequest(typeof(RESTPrinterV2Dto[]));

            // On an authentication failure, Result is recomputed by parsing the response as a
            // printer array. If that gives N_SUCCESS, the list is still populated below while
            // Status stays AuthenticationFailed.
            if (returnStatus.Result == iResult.N_FAILURE && returnStatus.Status == iStatus.AuthenticationFailed)
            {
                Logger.Error("RESTGetPrinterList() : Failed to get the printer list or authentication failed.");
                returnStatus.Result = restRequest.ParseResponse(typeof(RESTPrinterV2Dto[]));
            }

            if (returnStatus.Result == iResult.N_SUCCESS)
            {
                Logger.Debug("RESTGetPrinterList() : Successfully got printer list");
                var response = restRequest.GetResponse();

                if (response.RestPopulatePrinterList(printerList) == iResult.N_FAILURE)
                {
                    Logger.Error("RESTGetPrinterList() : Failed to populate printer list");
                    // SetStatus with RESTError also sets Result to N_FAILURE.
                    returnStatus.SetStatus(iStatus.RESTError);
                }
            }

            return (returnStatus);
        }

        /// <summary>
        /// Refreshes one printer's network info in place; the printer's ServerName and PrinterName
        /// fill the {0} and {1} slots of the printer template.
        /// </summary>
        internal async Task<iReturnStatus> RESTGetPrinterStatus(Print.Ipp.IPPPrinter printer)
        {
            if (printer == null)
            {
                Logger.Error("RESTGetPrinterStatus() : Printer is null");
                return iReturnStatus.ErrorStatus();
            }

            string printerUri = System.String.Format(iPrintDefs.sRESTUriPrinter, printer.ServerName, printer.PrinterName);
            IppUri restUri = new IppUri(printerUri);

            HttpSecurity security = null;

            RESTRequest restRequest = new RESTRequest(_context, restUri, ref security);
            // A single DTO type is requested here, matching the cast in RestPopulatePrinter.
            iReturnStatus returnStatus = await restRequest.ExecuteRequest(typeof(RESTPrinterV2Dto));

            if (returnStatus.Result == iResult.N_SUCCESS)
            {
                Logger.Debug("RESTGetPrinterStatus() : Successfully got the printer status for printer - {0}", printer.PrinterUri);
                var response = restRequest.GetResponse();

                if (response.RestPopulatePrinter(printer) == iResult.N_FAILURE)
                {
                    Logger.Error("RESTGetPrinterStatus() : Failed to populate the printer status");
                    returnStatus.SetStatus(iStatus.RESTError);
                }
            }

            return (returnStatus);
        }

        /// <summary>
        /// Loads server-wide print defaults into printingOptions. The request is built without the
        /// context, and an empty host fails before any request is made.
        /// </summary>
        internal async Task<iReturnStatus> RESTGetPrintingOptions(string hostAddressOrName, Print.ServerPrintingOptions printingOptions)
        {
            if (String.IsNullOrEmpty(hostAddressOrName))
            {
                Logger.Error("RESTGetPrintingOptions() : Host address or name is empty");
                return iReturnStatus.ErrorStatus();
            }

            string uriString = String.Format(iPrintDefs.sRESTUriPrintingOptions, hostAddressOrName);

            IppUri uri = new IppUri(uriString);
            HttpSecurity security = null;
            RESTRequest request = new RESTRequest(null, uri, ref security);

            // RESTServerConfigDto matches the cast in RestPopulatePrintingOptions.
            iReturnStatus returnStatus = await request.ExecuteRequest(typeof(RESTServerConfigDto));

            if (returnStatus.Result == iResult.N_SUCCESS)
            {
                Logger.Debug("RESTGetPrintingOptions() : Successfully got print options.");
                var response = request.GetResponse();

                if (response.RestPopulatePrintingOptions(printingOptions) == iResult.N_FAILURE)
                {
                    Logger.Error("RESTGetPrintingOptions() : Failed to populate print options.");
                    returnStatus.SetStatus(iStatus.RESTError);
                }
            }

            return (returnStatus);
        }
    } // end of class RESTServices
} // end of namespace iPrint.Net.Rest
