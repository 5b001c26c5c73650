/*
 * Sends JSON GET requests over HTTPS and turns the body into an object of a type the caller names,
 * using DataContractJsonSerializer. ExecuteGETRequest sends the request and fails on a non-success
 * HTTP code, then ParseResponse fills responseObject and sets LastStatus. GetResponse hands that
 * object back afterwards. The status and the response object live on the instance, so the caller
 * must read GetResponse after the awaited request and before starting the next one.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace WinClientLogin
{
    using WinClientLogin.Common;
    using WinClientLogin.Logging;
    
    public class RestHttpClient
    {
        HttpClientHandler handler;
        HttpClient httpClient;
        HttpResponseMessage response;
        /// <summary>
        /// Not reset at the start of a request, so after a request that fails before parsing it
        /// still holds the previous object.
        /// </summary>
        object responseObject;

        /// <summary>
        /// Last Status
        /// </summary>
        public ResultStatus LastStatus;

        public RestHttpClient()
        {
            handler = new HttpClientHandler();
            /* Validate Https Certificate */
            handler.ServerCertificateCustomValidationCallback = ValidateServerCertificate;
                    
            // Limits the handshake to TLS 1.0, 1.1 and 1.2.
            handler.SslProtocols = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12;
            httpClient = new HttpClient(handler);
            response = null;

            /* Store Response Json as Object */
            responseObject = null;
            
            /* Initialize with default value */
            LastStatus = new ResultStatus();
        }

        /// <summary>
        /// The handler and client are released only when the garbage collector finalizes this
        /// instance.
        /// </summary>
        ~RestHttpClient()
        {
            /* Release Http Objects */
            handler.Dispose();
            httpClient.Dispose();
        }

        /// <summary>
        /// Accept the server certificate only when it has no policy errors
        /// </summary>
        /// <param name="requestMessage">Http request message as HttpRequestMessage object</param>
        /// <param name="certificate">Certificate as X509Certificate2</param>
        /// <param name="chain">Chain of Certificates</param>
        /// <param name="sslpolicyerrors">Security Policy error as SslPolicyErrors object</param>
        private static bool ValidateServerCertificate(HttpRequestMessage requestMessage, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslpolicyerrors)
        {
            // Any reported problem, such as a name mismatch or chain error, makes GetAsync throw,
            // and ExecuteGETRequest logs that as Failure.
            return sslpolicyerrors == System.Net.Security.SslPolicyErrors.None;
        }
                
        /// <summary>
        /// Perform Http Get Request
        /// </summary>
        /// <param name="url">Server URL to get response as string</param>
        /// <param name="responseType">Response type</param>
        public async Task<ResultStatus> ExecuteGETRequest(string url, Type responseType)
        {
            // The Accept headers live on the shared HttpClient, so they are cleared each call to
            // keep them from piling up.
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            try
            {
                response = await httpClient.GetAsync(url);
                if (response != null)
                {
                    // Throws HttpRequestException on any non-2xx code, for example a 404, and the
                    // first catch records that as Failure.
                    response.EnsureSuccessStatusCode();
                    // On success LastStatus is set inside ParseResponse, not here.
                    await ParseResponse(responseType);
                }
            }
            catch (HttpRequestException httpError)
            {
                Logger.Error(httpError, "HttpRequestException caught :");
                LastStatus.SetStatus(eStatus.Failure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception caught :");
                LastStatus.SetStatus(eStatus.Failure);
            }

            // If the response were null, nothing above would set the status, and whatever
            // LastStatus held from the previous call would be returned.
            return LastStatus;
        }

        /// <summary>
        /// Get Response object from the response json
        /// </summary>
        /// <param name="responseType">Response type</param>
        private async Task ParseResponse(Type responseType)
        {
            try
            {
                // If the stream is null, nothing is parsed and responseObject keeps its earlier
                // value.
                Stream resultText = await response.Content.ReadAsStreamAsync();
                if (resultText != null)
                {
                    /* Deserialize the response to our response type */
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(responseType);
                    // Malformed JSON makes ReadObject throw, which ends in the catch below as
                    // ResponseParseError rather than JsonParseError.
                    responseObject = serializer.ReadObject(resultText);

                    if (responseObject == null)
                    {
                        Logger.Error("JsonParse() : Unable to parse json. Response object is null.");
                        LastStatus.SetStatus(eStatus.JsonParseError);
                    }
                }

                /* For a successful serialization json object will be non-empty and success*/
                if (responseObject != null)
                {
                    // Success is set here only after an object was produced, overwriting any
                    // failure left from an earlier call.
                    LastStatus.SetStatus(eStatus.Success);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "JsonParse() : Unable to parse json. Response object is null. Exception caught :");
                LastStatus.SetStatus(eStatus.ResponseParseError);
            }
        }

        /// <summary>
        /// Get response object returned by json parser.
        /// </summary>
        /// <returns>Response Object as generic object</returns>
        public object GetResponse()
        {
            // The caller casts this back to the type it passed to ExecuteGETRequest, as
            // AadConfigurationHelper does with "as AadConfigs".
            return responseObject;
        }
    }
}
