/*
 * Sends IPP traffic over HTTP for a derived request type, which supplies only the content type.
 * The constructor settles the shared HttpSecurity and builds the first HttpWebRequest. DoHttpGet
 * or DoHttpPost then loop: ask the Authenticator for an Authorization line, send, and read the
 * status. A 401 records the challenge scheme and realm, a 401 or 426 can switch the request to
 * SSL, and a 301 follows the Location header; each retry discards the old request and builds a new
 * one through ReConnect. The outcome is kept in LastStatus, and its Result is returned.
 */
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using iPrint.Net.Security;
using iPrint.Logging;
using System.Threading.Tasks;

namespace iPrint.Net.Http
{
    public abstract class iPrintHttpRequest
    {
        protected bool ProxyEnabled { get; set; }
        /// <summary>
        /// Caps the 301 redirects followed over the life of this object; RedirectedCount is never
        /// reset, so the allowed counts run 0 to 4, and a sixth 301 ends in failure.
        /// </summary>
        private const int REDIRECT_COUNT_MAX = 5;
        protected Authenticator authenticator = new Authenticator();
        /// <summary>
        /// Replaced by TryAuthOrSecure when a redirect is followed, and marked secure by Connect
        /// and UpgradeRequest.
        /// </summary>
        protected IppUri reqUri;
        /// <summary>
        /// A new instance is created by Connect for each attempt, because an HttpWebRequest cannot
        /// be reconfigured once it has been sent.
        /// </summary>
        protected HttpWebRequest httpWebRequest;
        protected WebProxy proxyObject;
        /// <summary>
        /// Location header of the last 301; HTTPReadResponseHeader stores it and TryAuthOrSecure
        /// consumes it.
        /// </summary>
        private string RedirectedUri;
        private int RedirectedCount;
        /// <summary>
        /// May be the caller's own object, so changes to the challenge type, realm or SSL setting
        /// carry over to later requests that pass the same instance.
        /// </summary>
        protected HttpSecurity security;
        protected HttpWebResponse httpWebResponse;
        /// <summary>
        /// Receives upload progress as whole percentages from DoHttpPost; when null, no progress is
        /// reported.
        /// </summary>
        private ProgressNotifier ProgressCallBack;

        internal iReturnStatus LastStatus = new iReturnStatus();
        protected abstract string GetContentType();

        /// <summary>
        /// Credentials from the context become the login credential. When httpSecurity is null, a
        /// new one is made, set to SSL if the URI is secure, and written back through the ref so
        /// the caller can reuse it; otherwise the caller's object is used as it is.
        /// </summary>
        public iPrintHttpRequest(iPrintContext context, IppUri ippUri, ref HttpSecurity httpSecurity)
        {
            if (context != null)
            {
                AddLoginCredential(context.UserName, context.Password);
                if (context.progressCallBack != null)
                {
                    ProgressCallBack = context.progressCallBack;
                }
            }

            reqUri = ippUri;

            if (httpSecurity == null)
            {
                security = new HttpSecurity();

                if (reqUri.Secure == true)
                {
                    security.WireProtocolType = HTTPSecurityWireProtocolEnum.SECURITY_WIRE_PROTOCOL_SSL;
                }

                httpSecurity = security;
            }
            else
            {
                security = httpSecurity;
            }

            // This is a process-wide setting, so it affects every connection made through
            // ServicePointManager in the application, not just this request.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            Connect();
        }

        private void Connect()
        {
            // Makes sure an SSL upgrade from UpgradeRequest is reflected in reqUri before its
            // httpUri is read.
            if (security.WireProtocolType == HTTPSecurityWireProtocolEnum.SECURITY_WIRE_PROTOCOL_SSL)
            {
                this.reqUri.Secure = true;
            }

            httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(reqUri.httpUri);

            // Proxy settings come from the global configuration and are read again on every
            // Connect, including reconnects.
            if (Globals.config.UseProxy == true)
            {
                ProxyEnabled = true;
                proxyObject = new WebProxy(Globals.config.ProxyUrl);
                httpWebRequest.Proxy = proxyObject;
            }

            httpWebRequest.ContentType = GetContentType();

            // Accepts the server certificate only when the platform reports no SSL policy errors.
            httpWebRequest.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);

            // Set this to null
            httpWebResponse = null;
            return;
        }

        /// <summary>
        /// Closes the previous response to release its connection, then lets Connect build a fresh
        /// request from reqUri and security, either of which may have changed.
        /// </summary>
        private void ReConnect()
        {
            if (httpWebResponse != null)
            {
                httpWebResponse.Close();
            }

            Connect();
        }

        /// <summary>
        /// Switches to SSL and assumes Basic if no scheme is known yet. With SSL set, the next
        /// GetAuthCredential call enters its credential branch, so the retry can carry an
        /// Authorization line.
        /// </summary>
        private void UpgradeRequest()
        {
            this.security.WireProtocolType = HTTPSecurityWireProtocolEnum.SECURITY_WIRE_PROTOCOL_SSL;

            if (security.AuthChallengeType == HTTPAuthChallengeEnum.AUTH_CHALLENGE_NONE)
            {
                security.AuthChallengeType = HTTPAuthChallengeEnum.AUTH_CHALLENGE_BASIC;
            }

            reqUri.Secure = true;
        }

        /// <summary>
        /// Stores the pair as the LoginRequest credential and replaces any previous one; null or
        /// empty values are kept as they are, and Credential.IsValid later reports them as
        /// incomplete.
        /// </summary>
        internal void AddLoginCredential(String username, String password)
        {
            Credential cred = new Credential();
            cred.UserName = username;
            cred.PassWord = password;
            cred.Source = CredentialSource.LoginRequest;

            authenticator.currentCredential = cred;
        }

        /// <summary>
        /// Each pass fetches a credential, sets headers on the current request and sends it. A 200
        /// ends the loop with Success. Any other status either triggers a retry on a rebuilt
        /// request, when TryAuthOrSecure allows it, or is mapped by InterpretResponseCode.
        /// </summary>
        protected async Task<iResult> DoHttpGet()
        {
            while (true)
            {
                /* Get Credentials */
                if (iResult.N_FAILURE == authenticator.GetAuthCredential(ref security))
                {
                    // No credential could be obtained, for example because the user declined to
                    // retry; the authenticator's status is passed on.
                    LastStatus.SetStatus(authenticator.Status);
                    return iResult.N_FAILURE;
                }

                httpWebRequest.Method = "GET";
                httpWebRequest.AllowWriteStreamBuffering = false;
                httpWebRequest.AllowReadStreamBuffering = false;
                httpWebRequest.UserAgent = "Novell iPrint Client - v06.10.00";

                // The prepared Authorization line is attached only once a scheme is known, from a
                // 401, from UpgradeRequest, or from GetAuthCredential defaulting to Basic.
                if (security.AuthChallengeType != HTTPAuthChallengeEnum.AUTH_CHALLENGE_NONE)
                {
                    httpWebRequest.PreAuthenticate = true;
                    httpWebRequest.Headers["Authorization"] = security.AuthorizationLine;
                }

                try
                {
                    httpWebResponse = await httpWebRequest.GetResponseNoExceptionAsync();
                    if (HTTPReadResponseHeader() == HttpStatusCode.OK)
                    {
                        LastStatus.SetStatus(iStatus.Success);
                        Logger.Debug("DoHttpGet(): Request Successfull.");
                        break;
                    }
                    else// Error Occurred
                    {
                        // A retry happens only for a 401 that TryAuthOrSecure accepts, a 426, or a
                        // 301 within the redirect limit; the old request cannot be reused because
                        // it has already been sent.
                        if (TryAuthOrSecure() == iResult.N_SUCCESS)
                        {
                            ReConnect();
                            continue;
                        }
                        else
                        {
                            InterpretResponseCode(); //Sets failure in lastStatus
                            break;
                        }
                    }
                }
                catch (System.Net.WebException ex)
                {
                    // Connection failures are reported as ConnectionTimedOut and unresolvable
                    // hosts as ServerNotFound; any other error becomes Failure.
                    if (ex.Status == WebExceptionStatus.ConnectFailure)
                    {
                        Logger.Error("DoHttpGet() : WebException - connection failed");
                        LastStatus.SetStatus(iStatus.ConnectionTimedOut);
                    }
                    else if (ex.Status == WebExceptionStatus.NameResolutionFailure)
                    {
                        Logger.Error("DoHttpGet() : WebException - server not found");
                        LastStatus.SetStatus(iStatus.ServerNotFound);
                    }
                    else
                    {
                        Logger.Error(ex, "DoHttpGet() : WebException occurred.");
                        LastStatus.SetStatus(iStatus.Failure);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "DoHttpGet() : Exception occurred.");
                    LastStatus.SetStatus(iStatus.Failure);
                }
                // Reached only after an exception, so an exception never leads to a retry.
                break;
            }

            return LastStatus.Result;
        }

        /// <summary>
        /// Uses the same loop as DoHttpGet, but the body is the IPP header buffer, optionally
        /// followed by the file at fileAttachmentPath. The file is reopened inside the loop, so
        /// each retry sends the whole body again.
        /// </summary>
        protected async Task<iResult> DoHttpPost(byte[] ippHeaderBuffer, string fileAttachmentPath = null)
        {
            while (true)
            {
                //Get Credentials first
                if (iResult.N_FAILURE == authenticator.GetAuthCredential(ref security))
                {
                    Logger.Warn("DoHttpPost() : Failed to get Auth credentials.");
                    LastStatus.SetStatus(authenticator.Status);
                    return iResult.N_FAILURE;
                }

                /* *** BEGIN Attach the IPP Header to the request *** */
                httpWebRequest.Method = "POST";
                httpWebRequest.AllowWriteStreamBuffering = false;
                httpWebRequest.AllowReadStreamBuffering = false;

                httpWebRequest.Accept = "application/ipp";
                httpWebRequest.Headers["Cache-Control"] = "no-cache";
                httpWebRequest.Headers["Pragma"] = "no-cache";

                httpWebRequest.UserAgent = "Novell iPrint Android (Windows - v06.10.00)";

                //setting it for faster printing
                httpWebRequest.KeepAlive = true;

                /* Attach the Auth Token if available */
                if (security.AuthChallengeType != HTTPAuthChallengeEnum.AUTH_CHALLENGE_NONE)
                {
                    httpWebRequest.PreAuthenticate = true;
                    httpWebRequest.Headers["Authorization"] = security.AuthorizationLine;
                }

                // With only the header, the exact length is known; with a file, the body is sent
                // chunked so the total length does not have to be set in advance.
                if (fileAttachmentPath == null)
                {
                    httpWebRequest.ContentLength = ippHeaderBuffer.Length;
                }
                else
                {
                    httpWebRequest.SendChunked = true;
                }
                /* *** END Attach the IPP Header to the request *** */

                try
                {
                    using (System.IO.Stream reqStream = await httpWebRequest.GetRequestStreamAsync())
                    {
                        //Copy the IPP Header to Request buffer
                        reqStream.Write(ippHeaderBuffer, 0, ippHeaderBuffer.Length);

                        /* Copy the file (attachment) */
                        if (fileAttachmentPath != null)
                        {
                            // Copies the file in 4 KB reads, flushing after each write, and
                            // reports progress when the truncated percentage rises. For a
                            // 10000-byte file the reports are 40 after 4096 bytes, 81 after 8192
                            // and 100 after the last read; an empty file ends the loop at once
                            // with no callbacks.
                            using (FileStream fileStream = new FileStream(fileAttachmentPath, FileMode.Open, FileAccess.Read))
                            {
                                long fileLength = fileStream.Length;

                                long totalBytesRead = 0;
                                int lastReadPercentage = 0;
                                int readPercentage = 0;

                                while (true)
                                {
                                    /* Read 4K chunks from the file and write them to request stream */
                                    byte[] attachmentBuffer = new byte[4096];
                                    int bytesRead = await fileStream.ReadAsync(attachmentBuffer, 0, attachmentBuffer.Length);

                                    if (bytesRead > 0)
                                    {
                                        await reqStream.WriteAsync(attachmentBuffer, 0, bytesRead);
                                        await reqStream.FlushAsync();

                                        /* Read the bytes read */
                                        totalBytesRead = totalBytesRead + bytesRead;
                                        lastReadPercentage = readPercentage;
                                        // Multiplying by 1.0 forces floating-point division;
                                        // integer division of totalBytesRead by fileLength would
                                        // stay at 0 until the final read.
                                        readPercentage = (int)((totalBytesRead / (fileLength * 1.0)) * 100);

                                        /* Give call back only when it is atleast 1 percent more */
                                        if (readPercentage > lastReadPercentage && ProgressCallBack != null)
                                        {
                                            ProgressCallBack(readPercentage);
                                        }
                                    }
                                    else
                                    {
                                        fileStream.Close();
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    httpWebResponse = await httpWebRequest.GetResponseNoExceptionAsync();
                    if (HTTPReadResponseHeader() == HttpStatusCode.OK)
                    {
                        LastStatus.SetStatus(iStatus.Success);
                        // A final 100 is reported once the server accepts the request, which can
                        // repeat a 100 already sent during the upload.
                        if (fileAttachmentPath != null && ProgressCallBack != null)
                        {
                            ProgressCallBack(100);
                        }
                        Logger.Debug("DoHttpPost(): Request Successfull.");
                        break;
                    }
                    else// Error Occurred
                    {
                        // The retry rules match DoHttpGet, and the rebuilt request receives the
                        // full body again.
                        if (TryAuthOrSecure() == iResult.N_SUCCESS)
                        {
                            ReConnect();
                            continue;
                        }
                        else
                        {
                            InterpretResponseCode(); //Sets failure in lastStatus
                            break;
                        }
                    }
                }
                catch (System.Net.WebException ex)
                {
                    // Unlike DoHttpGet, this catch does not single out name-resolution failures,
                    // so they end up as Failure.
                    if (ex.Status == WebExceptionStatus.ConnectFailure)
                    {
                        Logger.Error("DoHttpPost() : Web exception - connection failed.");
                        LastStatus.SetStatus(iStatus.ConnectionTimedOut);
                    }
                    else
                    {
                        Logger.Error(ex, "DoHttpPost() : Web exception");
                        LastStatus.SetStatus(iStatus.Failure);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "DoHttpPost() : Exception occurred");
                    LastStatus.SetStatus(iStatus.Failure);
                }

                break;
            }

            return LastStatus.Result;
        }

        /// <summary>
        /// On a 401, derives the scheme from WWW-Authenticate, checking Basic before Digest, so a
        /// header naming both gives Basic; an unrecognised scheme clears the scheme and a missing
        /// header assumes Basic. On a 301, keeps the Location header. The status code is returned
        /// unchanged.
        /// </summary>
        private HttpStatusCode HTTPReadResponseHeader()
        {
            if (httpWebResponse.StatusCode == HttpStatusCode.Unauthorized)
            {
                String challenge = httpWebResponse.Headers["WWW-AUTHENTICATE"];
                if (!String.IsNullOrEmpty(challenge))
                {
                    String upperChallenge = challenge.ToUpper();
                    if (upperChallenge.Contains("BASIC"))
                    {
                        security.AuthChallengeType = iPrint.Net.Security.HTTPAuthChallengeEnum.AUTH_CHALLENGE_BASIC;
                    }
                    else if (upperChallenge.Contains("DIGEST"))
                    {
                        security.AuthChallengeType = iPrint.Net.Security.HTTPAuthChallengeEnum.AUTH_CHALLENGE_DIGEST;
                    }
                    else // Not supported
                    {
                        security.AuthChallengeType = iPrint.Net.Security.HTTPAuthChallengeEnum.AUTH_CHALLENGE_NONE;
                    }

                    if (upperChallenge.Contains("REALM"))
                    {
                        // For example, Basic realm="Print", charset="UTF-8" is cut from realm
                        // onward and split on '=' and ',' into realm, "Print", charset and
                        // "UTF-8"; element 1 with its quotes trimmed gives Print.
                        String[] realmParts = challenge.Substring(upperChallenge.IndexOf("REALM")).Split('=', ',');
                        security.Realm = realmParts[1].Trim(new Char[] { '"' });
                    }
                }

                else
                {
                    security.AuthChallengeType = iPrint.Net.Security.HTTPAuthChallengeEnum.AUTH_CHALLENGE_BASIC;
                }
            }
            else if (httpWebResponse.StatusCode == HttpStatusCode.MovedPermanently)
            {
                RedirectedUri = httpWebResponse.Headers["Location"];
            }

            return httpWebResponse.StatusCode;
        }

        /// <summary>
        /// Decides whether a failed response is worth a retry and prepares the state for it. A 401
        /// always upgrades to SSL and records AuthenticationFailed in both LastStatus and the
        /// authenticator, so GetCredentialFromUI can later offer a retry. The retry is refused when
        /// the login credential has an empty user name, or when SSL was already in use with a login
        /// credential. A 426 always retries, and a 301 retries with the new URI.
        /// </summary>
        private iResult TryAuthOrSecure()
        {
            if (httpWebResponse.StatusCode == HttpStatusCode.Unauthorized)
            {
                LastStatus.SetStatus(iStatus.AuthenticationFailed);
                authenticator.Status = iStatus.AuthenticationFailed;
                // IsCredentialExists is evaluated first, so currentCredential is known to be
                // non-null when its UserName is read.
                if (authenticator.IsCredentialExists(CredentialSource.LoginRequest) == true && String.IsNullOrEmpty(authenticator.currentCredential.UserName))
                {
                    this.UpgradeRequest();
                    return iResult.N_FAILURE;
                }
                else if (security.WireProtocolType == HTTPSecurityWireProtocolEnum.SECURITY_WIRE_PROTOCOL_SSL && authenticator.IsCredentialExists(CredentialSource.LoginRequest) == true)
                {
                    this.UpgradeRequest();
                    return iResult.N_FAILURE;
                }
                else
                {
                    this.UpgradeRequest();
                    return iResult.N_SUCCESS;
                }

            }
            else if (httpWebResponse.StatusCode == HttpStatusCode.UpgradeRequired)
            {
                UpgradeRequest();
                return iResult.N_SUCCESS;
            }
            else if (httpWebResponse.StatusCode == HttpStatusCode.MovedPermanently
                     && !String.IsNullOrEmpty(RedirectedUri)
                     && RedirectedCount < REDIRECT_COUNT_MAX)
            {
                reqUri = new IppUri(RedirectedUri);
                RedirectedCount++;
                return iResult.N_SUCCESS;
            }
            return iResult.N_FAILURE;
        }

        /// <summary>
        /// Maps the final HTTP status to an iStatus; 404 counts as an incompatible server, and any
        /// code not listed, such as 500 or an unfollowed 301, gives Failure.
        /// </summary>
        private iStatus InterpretResponseCode()
        {
            iStatus status = iStatus.Failure;
            switch (httpWebResponse.StatusCode)
            {
                case HttpStatusCode.OK:
                    status = iStatus.Success;
                    break;
                case HttpStatusCode.NotFound:
                    status = iStatus.IncompatibleServer;
                    break;
                case HttpStatusCode.Unauthorized:
                    status = iStatus.AuthenticationFailed;
                    break;
                case HttpStatusCode.ServiceUnavailable:
                    status = iStatus.ServiceUnavailable;
                    break;
            }

            LastStatus.SetStatus(status);
            return status;
        }

        /// <summary>
        /// Returning true only for SslPolicyErrors.None matches the platform's own certificate
        /// verdict.
        /// </summary>
        private bool ValidateServerCertificate(Object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }
    }
}
