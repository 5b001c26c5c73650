/*
 * Turns an HTTP response from the print server's REST interface into a RESTResponse, then copies
 * its contents into printer and printing-option objects. ParseResponse picks the parser by content
 * type. JsonParse deserializes the body into the requested type, stores it in responseObject, and
 * records any failure in LastStatus instead of throwing. The populate methods are then called on
 * that same instance. Each one casts responseObject to the DTO type it expects, so it only yields
 * data when the response was parsed with the matching type.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using System.Security.Authentication;

using iPrint.Logging;

using iPrint.Net.Ipp;
using iPrint.Net.Rest;
using System.Runtime.Serialization.Json;

namespace iPrint.Net.Rest
{
    internal class RESTResponse
    {
        /// <summary>
        /// Holds the deserialized body. It stays null for non-JSON responses or when parsing fails,
        /// and its runtime type follows the type passed to JsonParse.
        /// </summary>
        internal object responseObject;

        /// <summary>
        /// Starts as success from the default constructor, and only JsonParse changes it, by
        /// setting JsonParseError on failure.
        /// </summary>
        internal iReturnStatus LastStatus = new iReturnStatus();

        internal static RESTResponse ParseResponse(HttpWebResponse httpWebResponse, Type responseType)
        {
            RESTResponse restResponse = null;

            // The check is a substring match, so a header such as application/json; charset=utf-8
            // still selects the JSON parser. Any other content type gives an empty response whose
            // LastStatus is still success.
            if (httpWebResponse.ContentType.Contains(@"application/json"))
                restResponse = JsonParse(httpWebResponse, responseType);
            else
                restResponse = new RESTResponse();

            return restResponse;
        }

        internal static RESTResponse JsonParse(HttpWebResponse httpWebResponse, Type responseType)
        {
            RESTResponse restResponse = new RESTResponse();

            try
            {
                using (Stream s = httpWebResponse.GetResponseStream())
                {
                    // The serializer is built for the caller's type each time, e.g. an array of
                    // RESTPrinterV2Dto for a printer list or a single RESTPrinterV2Dto for one
                    // printer.
                    DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(responseType);

                    restResponse.responseObject = dataContractJsonSerializer.ReadObject(s);

                    // A body that deserializes to null does not throw, so it is handled here as a
                    // parse error.
                    if (restResponse.responseObject == null)
                    {
                        Logger.Error("JsonParse() : Unable to parse json. Response object is null.");
                        restResponse.LastStatus.SetStatus(iStatus.JsonParseError);
                    }
                }
            }
            catch (System.Runtime.Serialization.SerializationException se)
            {
                Logger.Error(se, "JsonParse() : Serialization exception occured");
                restResponse.LastStatus.SetStatus(iStatus.JsonParseError);
            }
            catch (Exception e)
            {
                // Any other error, such as a failure while reading the stream, maps to the same
                // JsonParseError status, so LastStatus alone does not tell the causes apart.
                Logger.Error(e, "JsonParse() : Exception occured");
                restResponse.LastStatus.SetStatus(iStatus.JsonParseError);
            }

            return restResponse;
        }

        internal iResult RestPopulatePrinterList(List<Print.Ipp.IPPPrinter> printerList)
        {
            try
            {
                // The as-cast yields null when the response was parsed as another type. In that
                // case nothing is added and N_SUCCESS is still returned, and an empty array
                // behaves the same way.
                RESTPrinterV2Dto[] RESTPrinterObjs = responseObject as RESTPrinterV2Dto[];
                if (RESTPrinterObjs != null && RESTPrinterObjs.Count() > 0)
                {
                    foreach (RESTPrinterV2Dto RESTPrinterObj in RESTPrinterObjs)
                    {
                        string printerUri = RESTPrinterObj.printerUri;
                        // Name and URI reach the printer through the constructor, and the private
                        // overload fills the remaining fields.
                        Print.Ipp.IPPPrinter printerObj = new Print.Ipp.IPPPrinter(printerUri, RESTPrinterObj.printerName);

                        if (RestPopulatePrinter(RESTPrinterObj, printerObj) == iResult.N_SUCCESS)
                        {
                            // Printers are appended to the caller's list, so existing entries are
                            // kept. If an exception stops the loop, printers added before it stay
                            // in the list even though N_FAILURE is returned.
                            printerList.Add(printerObj);
                            Logger.Debug("RestPopulatePrinterList() : Added to the printer list, Printer - {0}", RESTPrinterObj.printerName);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                Logger.Error(x, "RestPopulatePrinterList() : Exception occured");
                return iResult.N_FAILURE;
            }

            return iResult.N_SUCCESS;
        }

        internal iResult RestPopulatePrinter(Print.Ipp.IPPPrinter printer)
        {
            try
            {
                // When responseObject is not a single RESTPrinterV2Dto this passes null, and the
                // overload then catches the resulting exception and returns N_FAILURE.
                RESTPrinterV2Dto RESTPrinterObj = responseObject as RESTPrinterV2Dto;

                return RestPopulatePrinter(RESTPrinterObj, printer);
            }
            catch (Exception x)
            {
                Logger.Error(x, "RestPopulatePrinter() : Exception occurred.");
            }

            return iResult.N_FAILURE;
        }

        /// <summary>
        /// Copies the seven location, description and capability fields onto printer.netInfo. A
        /// null DTO or printer throws inside the try and comes back as N_FAILURE.
        /// </summary>
        private iResult RestPopulatePrinter(RESTPrinterV2Dto restPrinterObj, Print.Ipp.IPPPrinter printer)
        {
            try
            {
                printer.netInfo._printerLocation = restPrinterObj.location;
                printer.netInfo._printerDescription = restPrinterObj.description;
                printer.netInfo._isSecurePrinter = restPrinterObj.secure;
                printer.netInfo._isWalkupEnabled = restPrinterObj.walkupEnabled;
                printer.netInfo._isEmailEnabled = restPrinterObj.emailEnabled;
                printer.netInfo._isDirectPrinter = restPrinterObj.directPrinter;
                printer.netInfo._isColorSupported = restPrinterObj.colorSupported;
            }
            catch (Exception x)
            {
                Logger.Error(x, "RestPopulatePrinter() : Exception occurred.");
                return iResult.N_FAILURE;
            }

            return iResult.N_SUCCESS;
        }

        internal iResult RestPopulatePrintingOptions(Print.ServerPrintingOptions printingOptions)
        {
            try
            {
                // Fields are copied only when the response holds a server config with
                // globalPrintingOptions; otherwise the options object is left unchanged.
                RESTServerConfigDto RESTServerConfig = responseObject as RESTServerConfigDto;
                if (RESTServerConfig != null)
                {
                    if (RESTServerConfig.globalPrintOptions != null)
                    {
                        printingOptions.Color = RESTServerConfig.globalPrintOptions.Color;
                        printingOptions.Convert2pdf = RESTServerConfig.globalPrintOptions.Convert2pdf;
                        printingOptions.Copies = RESTServerConfig.globalPrintOptions.Copies;
                        printingOptions.Duplex = RESTServerConfig.globalPrintOptions.Duplex;
                        printingOptions.LandscapeMode = RESTServerConfig.globalPrintOptions.LandscapeMode;

                        Print.PrintPaperSize mediaType;
                        // When the text matches no PrintPaperSize name, for example when mediaType
                        // is null, TryParse sets mediaType to the enum's default value, and that
                        // value is still assigned.
                        Enum.TryParse(RESTServerConfig.globalPrintOptions.MediaType, out mediaType);
                        printingOptions.MediaType = mediaType;

                        printingOptions.PrintMailBody = RESTServerConfig.globalPrintOptions.PrintMailBody;
                        printingOptions.VersionStr = RESTServerConfig.globalPrintOptions.VersionStr;
                    }
                }

            }
            catch (Exception x)
            {
                Logger.Error(x, "RestPopulatePrintingOptions() : Exception occurred.");
            }

            // Exceptions are logged and not rethrown, so the method returns N_SUCCESS on every
            // path, including after a partial copy.
            return iResult.N_SUCCESS;
        }
    } // end of class RESTResponse
} // end of namespace iPrint.Net.Rest
