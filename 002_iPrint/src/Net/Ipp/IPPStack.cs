/*
 * Builds and sends IPP requests for client code: listing the printers on a host, refreshing a
 * printer's status, fetching chosen printer attributes, submitting a print job and querying
 * support files. Each method builds an ordered parameter list. It opens with the
 * operation-attributes delimiter, then the charset, language and user name from the shared context
 * and the printer URI, and closes with the no-value delimiter. The method then creates an
 * IPPRequest, awaits SendRequest and, on success, reads the response into the caller's list,
 * printer or job. Printer-bound calls pass printer.security by reference to IPPRequest.Create, so
 * whatever it assigns stays on the printer for later calls. IPPPrintJob calls
 * IPPGetPrinterAttributes first to refresh the user's rights before it submits.
 */
using iPrint.Logging;
using iPrint.Net.Security;
using iPrint.Print;
using iPrint.Print.Ipp;
using System;
using System.Collections.Generic;

namespace iPrint.Net.Ipp
{
    //Represents Ipp Stack
    internal class IPPStack
    {
        /// <summary>
        /// Supplies the charset, natural language and local user name written into every request,
        /// and is handed to every IPPRequest.Create call.
        /// </summary>
        private iPrintContext _context; //Represents Ipp Context

        //Constructor
        public IPPStack(iPrintContext context)
        {
            _context = context;
        }

        //Clients uses this function to get list of printers
        internal async System.Threading.Tasks.Task<iReturnStatus> IppGetPrinterList(string hostAddressOrName, List<IPPPrinter> printerList)
        {
            // Sends the list-printers operation to the host and appends one IPPPrinter for each
            // "printer-name" value found in the response. The caller's list is only appended to,
            // never cleared, so calling twice with the same list duplicates the entries.
            iReturnStatus returnStatus;

            //Can't do a thing if we dont have printer to add printer
            if (printerList == null)
            {
                // A null list is rejected before any URI is built or any request is sent.
                Logger.Error("IppGetPrinterList() : Printer list is null");
                return(iReturnStatus.ErrorStatus());
            }
            
            // The host name or address is placed into the format string from iPrintDefs to form
            // the request URI.
            String uriString = String.Format(iPrintDefs.sIPPUriPrinterList, hostAddressOrName);
            IppUri printerUri = new IppUri(uriString);


            //Create parameters
            List<IPPParameter> parameters = new List<IPPParameter>
                {
                    new IPPParameter(DelimiterTag.OPERATION_ATTRIBUTES_TAG),
                    new IPPParameter(ValueTag.CHARSET, "attributes-charset", _context.CharSet),
                    new IPPParameter(ValueTag.NATURAL_LANGUAGE, "attributes-natural-language", _context.NaturalLanguage),
                    new IPPParameter(ValueTag.URI,"printer-uri",printerUri.ippUri),
                    new IPPParameter(ValueTag.NAME, "requesting-user-name", _context.LocalUser),
                    new IPPParameter(ValueTag.KEYWORD, "ipp-server", "ippSrvr"),
                    new IPPParameter(DelimiterTag.NO_VALUE_TAG)
                };

            // No printer object exists yet to hold security state, so a local variable is passed
            // by reference instead, and whatever it receives is dropped when the method returns.
            HttpSecurity secSettings = null;
            //Create the request
            IPPRequest ippRequest = IPPRequest.Create(_context, printerUri, ref secSettings, IPPVersion.VERSION_1_0, IPPOperation.OPERATION_NOVELL_LIST_PRINTERS, parameters);

            // On failure the list is left untouched and the request's status is returned
            // unchanged.
            returnStatus = await ippRequest.SendRequest();

            //if operation is successfull then fill printer list
            if (returnStatus.Result == iResult.N_SUCCESS)
            {
                IPPResponse ippList = ippRequest.GetResponse();

                foreach (AttributeSet attrSet in ippList.AttributeGroup)
                {
                    // Only printer-attributes groups are scanned, so the operation-attributes
                    // group in the response cannot add entries.
                    if (attrSet.delimiterTag == DelimiterTag.PRINTER_ATTRIBUTES_TAG)
                    {
                        foreach (Attribute attr in attrSet.attributes)
                        {
                            if (attr.name.Equals("printer-name"))
                            {
                                // A multi-valued printer-name adds one printer per value.
                                foreach (IPPValue val in attr.Values)
                                {
                                    // Names arrive percent-escaped: "Floor%202" becomes "Floor 2".
                                    // Each printer is created with only its name and a null second
                                    // argument.
                                    string prName = Uri.UnescapeDataString(val.GetString());
                                    //Finally Add the printer
                                    printerList.Add(new IPPPrinter(prName,null));
                                    Logger.Debug("IppGetPrinterList() : Printer - {0} added to printer list", prName);
                                }
                            }
                        }
                    }//if delimeter == PrinterAttributes
                }
            }
            return returnStatus;
        }

        //This function gets the status of printer
        internal async System.Threading.Tasks.Task<iReturnStatus> IPPGetPrinterStatus(IPPPrinter printer)
        {
            // Returns at once if the last check is under 30 seconds old. Otherwise it drops the
            // stored security, re-queries a fixed set of status attributes, updates the printer
            // and records whether the connection used SSL.
            iReturnStatus returnStatus;

            if (printer == null)
            {
                Logger.Error("IPPGetPrinterStatus() : Printer is null");
                return (iReturnStatus.ErrorStatus());
            }

            //If status cache is still valid then use it
            if((printer.netInfo._lastStatusCheckTime != 0) && ((DateTime.FromFileTime(printer.netInfo._lastStatusCheckTime).AddSeconds(30) >= DateTime.Now)))
            {
                // The check time is a Windows file time, and zero means never checked. A check at
                // 10:00:00 is reused until 10:00:30 inclusive. A cache hit returns success without
                // touching ErrorStatus or the secure flag.
                Logger.Debug("IPPGetPrinterStatus() : Using status from the cache.");
                return (iReturnStatus.SuccessStatus());
            }

            Logger.Debug("IPPGetPrinterStatus() : Timeout of status check cache.");

            //If Status check found time out then remove security settings
            //and re-populate
            printer.security = null;
            // Clearing the security object and the URI's Secure flag makes the request below start
            // without carried-over security settings. The wire protocol read after the request
            // then decides _isSecurePrinter.
            printer.netInfo.ippUri.Secure = false;

            /********* FOR STATUS ATTRIBUTE ***************/
            IppUri printerUri = printer.netInfo.ippUri;
            //Create parameters
            List<IPPParameter> parameters = new List<IPPParameter>
                {
                    new IPPParameter(DelimiterTag.OPERATION_ATTRIBUTES_TAG),
                    new IPPParameter(ValueTag.CHARSET, "attributes-charset", _context.CharSet),
                    new IPPParameter(ValueTag.NATURAL_LANGUAGE, "attributes-natural-language", _context.NaturalLanguage),
                    new IPPParameter(ValueTag.URI,"printer-uri",printerUri.ippUri),
                    new IPPParameter(ValueTag.NAME, "requesting-user-name", _context.LocalUser),
                    new IPPParameter(ValueTag.OCTET_STRING,"client-print-support-files-filter","uri-scheme=ipp< os-type=windows-nt-6.1< cpu-type=x86-64< natural-language=en-us< compression=deflate<"),
                    new IPPParameter(ValueTag.KEYWORD, "requested-attributes","printer-state"),
                    new IPPParameter(ValueTag.KEYWORD, null, "printer-state-reasons"),
                    new IPPParameter(ValueTag.KEYWORD, null, "printer-is-accepting-jobs"),
                    new IPPParameter(ValueTag.KEYWORD, null, "gateway-command"),
                    new IPPParameter(ValueTag.KEYWORD, null, "printer-uri"),
                    new IPPParameter(ValueTag.KEYWORD, null, "printer-make-and-model"),
                    new IPPParameter(ValueTag.KEYWORD, null, "queued-job-count"),
                    new IPPParameter(ValueTag.KEYWORD, null, "printer-location"),
                    new IPPParameter(ValueTag.KEYWORD, null, "printer-info"),
                    new IPPParameter(ValueTag.KEYWORD, null, "color-supported"),
                    new IPPParameter(ValueTag.KEYWORD, null, "sides-supported"),
                    new IPPParameter(ValueTag.KEYWORD, null, "client-print-support-files-supported"),
                    new IPPParameter(ValueTag.KEYWORD, null, "user-rights"),
                    new IPPParameter(DelimiterTag.NO_VALUE_TAG)
                };

            //Create the request
            IPPRequest ippRequest = IPPRequest.Create(_context, printerUri, ref printer.security, IPPVersion.VERSION_1_0, IPPOperation.OPERATION_GET_PRT_ATTRS, parameters);

            // The null-named keywords after "requested-attributes" are further values of that same
            // attribute, as IPP encodes multi-valued attributes, so the server is asked for all
            // fourteen names.
            returnStatus = await ippRequest.SendRequest();

            if (returnStatus.Result == iResult.N_SUCCESS)
            {
                Logger.Debug("IPPGetPrinterStatus() : Found Printer Status.");

                //Populate printer
                IPPResponse PrtInfoResponse = ippRequest.GetResponse();
                // A transport success whose response cannot be read into the printer is reported
                // as IPPAttributeError.
                if(PrtInfoResponse.IppPopulatePrinter(printer) == iResult.N_FAILURE)
                {
                    Logger.Error("IPPGetPrinterStatus() : Failed to populate printer details.");
                    returnStatus.SetStatus(iStatus.IPPAttributeError);
                }
            }

            // This step and the ErrorStatus update run whether the request succeeded or not, so a
            // failed check still overwrites the printer's secure flag and error status.
            Logger.Debug("IPPGetPrinterStatus() : Updating printer status.");
            
            // Only the SSL wire protocol marks the printer secure; any other protocol clears the
            // flag.
            if (printer.security.WireProtocolType == HTTPSecurityWireProtocolEnum.SECURITY_WIRE_PROTOCOL_SSL)
            {
               printer.netInfo._isSecurePrinter = true;
            }
            else {
               printer.netInfo._isSecurePrinter = false;
            }
 

            //Set error status
            printer.ErrorStatus = returnStatus.Status;

            //Return Status
            return returnStatus;
        }

        //This function gets printer attributes
        internal async System.Threading.Tasks.Task<iReturnStatus> IPPGetPrinterAttributes(IPPPrinter printer, string requestedAttributes)
        {
            // Asks for "printer-state", then each comma-separated name from the caller, then
            // "user-rights", and reads the response into the printer. For input "user-rights" it
            // sends printer-state, user-rights, user-rights. Unlike the status call, it keeps the
            // existing security object and skips the 30-second cache.
            iReturnStatus returnStatus;

            if (printer == null)
            {
                Logger.Error("IPPGetPrinterAttributes() : Printer is null.");
                return (iReturnStatus.ErrorStatus());
            }

            // The printer's current URI and security are used as they are, including any Secure
            // setting left by an earlier call.
            IppUri printerUri = printer.netInfo.ippUri;
            //Create parameters
            string[] reqAttribs = requestedAttributes.Split(new char[] { ',' });

            List<IPPParameter> parameters = new List<IPPParameter>
                {
                    new IPPParameter(DelimiterTag.OPERATION_ATTRIBUTES_TAG),
                    new IPPParameter(ValueTag.CHARSET, "attributes-charset", _context.CharSet),
                    new IPPParameter(ValueTag.NATURAL_LANGUAGE, "attributes-natural-language", _context.NaturalLanguage),
                    new IPPParameter(ValueTag.URI,"printer-uri",printerUri.ippUri),
                    new IPPParameter(ValueTag.NAME, "requesting-user-name", _context.LocalUser),
                    new IPPParameter(ValueTag.KEYWORD, "requested-attributes","printer-state"),
                };

            // Split does not trim or drop entries: "a, b" sends " b" with its leading space, and
            // an empty string sends one empty keyword.
            foreach (string attr in reqAttribs)
            {
                parameters.Add(new IPPParameter(ValueTag.KEYWORD, null, attr));
            }

            parameters.Add(new IPPParameter(ValueTag.KEYWORD, null, "user-rights"));
            // The delimiter must come last, after every requested name, to close the attribute
            // groups.
            parameters.Add(new IPPParameter(DelimiterTag.NO_VALUE_TAG));
            
            

            //Create the request
            IPPRequest ippRequest = IPPRequest.Create(_context, printerUri, ref printer.security, IPPVersion.VERSION_1_0, IPPOperation.OPERATION_GET_PRT_ATTRS, parameters);

            // On failure the printer is left unchanged and the request's status is returned.
            returnStatus = await ippRequest.SendRequest();

            if (returnStatus.Result == iResult.N_SUCCESS)
            {
                //Populate printer
                IPPResponse PrtInfoResponse = ippRequest.GetResponse();
                if (PrtInfoResponse.IppPopulatePrinter(printer) == iResult.N_FAILURE)
                {
                    returnStatus.SetStatus(iStatus.IPPAttributeError);
                }
            }

           

            //Return Status
            return returnStatus;
        }

        //This function prints the job on remote printer
        internal async System.Threading.Tasks.Task<iReturnStatus> IPPPrintJob(IPPPrinter printer, IPPPrintJob printJob)
        {
            // Checks the user's rights, then sends the document with its operation attributes and
            // optional job attributes. On success it reads the job's details from the response
            // into printJob.
            iReturnStatus returnStatus;
            IppUri printerUri;

            if ((printer == null) || (string.IsNullOrEmpty(printJob.printDoc.FullPath)))
            {
                // A missing printer or an empty document path fails before any network request.
                Logger.Error("IPPPrintJob() : Printer or print job is null");
                return (iReturnStatus.ErrorStatus());
            }

            // Refreshes user-rights so that the role bits checked below come from the server
            // rather than from an earlier call.
            returnStatus = await IPPGetPrinterAttributes(printer, "user-rights");

            // The role check applies only when the attribute query succeeded. If the query failed,
            // the job is still sent, and its result replaces this status.
            if (returnStatus.Result == iResult.N_SUCCESS)
            {
                //User must hold the end user role
                if((printer.netInfo._userRoleOnServer & 1) != 1)
                {
                    // Bit 0 of the role value must be set: a role of 6 (binary 110) is refused
                    // with IPPClientNotAuthorized, while 7 passes.
                    returnStatus.SetStatus(iStatus.IPPClientNotAuthorized);
                    return returnStatus;
                }
            }
            printerUri = printer.netInfo.ippUri;
            iPrintFile printJobFile = printJob.printDoc;

            //Create parameters
            List<IPPParameter> parameters = new List<IPPParameter>
            {
                new IPPParameter(DelimiterTag.OPERATION_ATTRIBUTES_TAG),
                new IPPParameter(ValueTag.CHARSET, "attributes-charset", _context.CharSet),
                new IPPParameter(ValueTag.NATURAL_LANGUAGE, "attributes-natural-language", _context.NaturalLanguage),
                new IPPParameter(ValueTag.URI,"printer-uri",printerUri.ippUri),
                new IPPParameter(ValueTag.NAME, "requesting-user-name", _context.LocalUser),
                new IPPParameter(ValueTag.NAME,"job-name",printJobFile.DocName),
                new IPPParameter(ValueTag.NAME, "document-name",printJobFile.DocName),
                new IPPParameter(ValueTag.MIME_MEDIA_TYPE, "document-format", printJobFile.MimeType)
            };

            // The job-attributes group is added only when print options exist; otherwise the
            // request carries operation attributes alone.
            if (printJob.printOption != null)
            {
                parameters.Add(new IPPParameter(DelimiterTag.JOB_ATTRIBUTES_TAG));

                // IPP integers and enums are four-byte values. Copies and orientation are cast to
                // UInt32 and passed through Utils.ConvertToBigEndian before BitConverter turns
                // them into bytes.
                parameters.Add(new IPPParameter(ValueTag.INTEGER, "copies", BitConverter.GetBytes(Utils.ConvertToBigEndian((UInt32)(printJob.printOption._copies)))));
                parameters.Add(new IPPParameter(ValueTag.KEYWORD, "media", printJob.printOption.GetIPPPaperSize()));
                parameters.Add(new IPPParameter(ValueTag.ENUM, "orientation-requested", BitConverter.GetBytes(Utils.ConvertToBigEndian((UInt32)(printJob.printOption._pageOrientation)))));
                parameters.Add(new IPPParameter(ValueTag.BOOLEAN, "color", BitConverter.GetBytes(Utils.ConvertToBigEndian(printJob.printOption._colorPrint))));
                
                // Duplex always requests long-edge binding; short-edge is never sent.
                if (printJob.printOption._duplexPrint)
                {
                    parameters.Add(new IPPParameter(ValueTag.KEYWORD, "sides", "two-sided-long-edge"));
                }
                else {
                    parameters.Add(new IPPParameter(ValueTag.KEYWORD, "sides", "one-sided"));
                }
            }

            // Closes whichever group came last, the job group or the operation group.
            parameters.Add(new IPPParameter(DelimiterTag.NO_VALUE_TAG));

            //Create the request
            IPPRequest ippRequest = IPPRequest.Create(_context, printerUri, ref printer.security, IPPVersion.VERSION_1_0, IPPOperation.OPERATION_PRINTJOB, parameters);

            // The document file is handed to SendRequest so that its content travels with the
            // print-job operation.
            returnStatus = await ippRequest.SendRequest(printJobFile);

            if (returnStatus.Result == iResult.N_SUCCESS)
            {
                IPPResponse IPPJobResponse = ippRequest.GetResponse();
                // The response is read into the job object rather than the printer.
                if(IPPJobResponse.IppPopulatePrintJob(printJob) == iResult.N_FAILURE)
                {
                    returnStatus.SetStatus(iStatus.IPPAttributeError);
                }
            }

            return returnStatus;
        }

        //This function downloads driver files
        internal async System.Threading.Tasks.Task<iReturnStatus> IPPDownloadDriverFile(IPPPrinter printer)
        {
            // Sends the get-client-print-support-files operation using IPP version 1.1, with the
            // driver URI from the printer's driver info as the query. The response is read into
            // the printer in the same way as a status reply.
            iReturnStatus returnStatus;

            if (printer == null)
            {
                Logger.Error("IPPDownloadDriverFile() : Printer is null.");
                return (iReturnStatus.ErrorStatus());
            }

            // Any Secure setting and security object on the printer are reused as they stand.
            IppUri printerUri = printer.netInfo.ippUri;
            //Create parameters
            List<IPPParameter> parameters = new List<IPPParameter>
                {
                    new IPPParameter(DelimiterTag.OPERATION_ATTRIBUTES_TAG),
                    new IPPParameter(ValueTag.CHARSET, "attributes-charset", _context.CharSet),
                    new IPPParameter(ValueTag.NATURAL_LANGUAGE, "attributes-natural-language", _context.NaturalLanguage),
                    new IPPParameter(ValueTag.URI,"printer-uri",printerUri.ippUri),
                    new IPPParameter(ValueTag.NAME, "requesting-user-name", _context.LocalUser),
                    new IPPParameter(ValueTag.OCTET_STRING,"client-print-support-files-query",printer.netInfo.driverInfo._driverUri),
                    new IPPParameter(DelimiterTag.NO_VALUE_TAG)
                };

            //Create the request
            IPPRequest ippRequest = IPPRequest.Create(_context, printerUri, ref printer.security, IPPVersion.VERSION_1_1, IPPOperation.OPERATION_GET_CLIENT_PRT_SUPPORT_FILES, parameters);

            // On failure no part of the printer is changed.
            returnStatus = await ippRequest.SendRequest();

            if (returnStatus.Result == iResult.N_SUCCESS)
            {
                //Populate printer
                IPPResponse PrtInfoResponse = ippRequest.GetResponse();
                if (PrtInfoResponse.IppPopulatePrinter(printer) == iResult.N_FAILURE)
                {
                    returnStatus.SetStatus(iStatus.IPPAttributeError);
                }
            }

            // A response that could not be read into the printer comes back here as
            // IPPAttributeError.
            return returnStatus;
        }
    }
}
