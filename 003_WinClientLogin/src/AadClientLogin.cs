/*
 * Signs a user in with MSAL for the tenant, client ID and scope taken from the server's
 * configuration. AcquireToken builds a public client app and attaches the encrypted file cache. It
 * tries the first cached account silently and falls back to an interactive prompt, then copies the
 * token, user name and expiry into the result returned by GetAuthenticationResult. That result is
 * only filled once AcquireToken has returned a success status.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using WinClientLogin.Common;
using WinClientLogin.Logging;


namespace WinClientLogin
{
    public class AadClientLogin
    {
        private AadConfigs _aadConfig;
        private AuthenticationResult authResult;
        private AadAuthenticationResult aadAuthResult;
        
        public AadClientLogin(AadConfigs aadConfig)
        {
            _aadConfig = aadConfig;
            aadAuthResult = new AadAuthenticationResult();
            // StartLogger resets the log4net configuration each time, so every new login object
            // reloads the logging settings.
            Logger.StartLogger("WinClientLogin");
        }

        /// <summary>
        /// Acquire an azure access token using the MS Authentication library.
        /// </summary>
        /// <returns>The acquired azure token as an AadAuthenticationResult object</returns>
        public async Task<ResultStatus> AcquireToken()
        {
            ResultStatus resultStatus = ResultStatus.ErrorStatus();
            authResult = null;
            // Only the single scope from the server configuration is requested.
            string[] scopes = new string[] { _aadConfig.ApiScope };

            /* Initialize public client and build the client application */
            IPublicClientApplication app = PublicClientApplicationBuilder.Create(_aadConfig.ClientId)
                .WithRedirectUri(GlobalDefs.sAADPublicClientRedirectUri)
                .WithTenantId(_aadConfig.TenantId)
                .Build();

            // This must run before any account or token lookup so that the cache is first loaded
            // from the file.
            TokenCacheHelper.EnableSerialization(app.UserTokenCache);

            /* Only get account details from Cache by passing null while acquiring token silently */
            var accounts = await app.GetAccountsAsync();
            // Uses the first cached account. With an empty cache this is null, the silent call
            // throws MsalUiRequiredException, and the user is prompted.
            IAccount account = accounts.FirstOrDefault();

            try
            {
                authResult = await app.AcquireTokenSilent(scopes, account).ExecuteAsync();
            }
            catch (MsalUiRequiredException ex)
            {
                Logger.Error(ex, "Error acquiring token silently. MsalUiRequiredException:");

                // No valid token available. User interaction needed for login, hence call acquire token interactively.
                try
                {
                    // SelectAccount shows the account picker even when an account hint is given,
                    // so the user can pick a different identity.
                    authResult = await app.AcquireTokenInteractive(scopes)
                        .WithAccount(accounts.FirstOrDefault())
                        .WithPrompt(Prompt.SelectAccount)
                        .ExecuteAsync();
                }
                catch (MsalException msalex)
                {
                    Logger.Error(msalex, "Error acquiring token interactively. Exception:");
                    // Exceptions other than MsalException are not caught here and leave the method.
                    resultStatus.SetStatus(eStatus.AuthenticationFailed);
                }                
            }
            catch (Exception exx)
            {
                Logger.Error(exx, "Error acquiring token. Exception:");
                resultStatus.SetStatus(eStatus.Failure);
            }

            if (authResult != null)
            {
                Logger.Info("Acquired Token successfully.");

                /* Assign the token results to the AAD Authentication object */
                aadAuthResult.accessToken = authResult.AccessToken;
                // Account is read from the MSAL result; this is the user name shown in the
                // returned result.
                aadAuthResult.userName = authResult.Account.Username;

                /* Convert result expiration to seconds */
                aadAuthResult.tokenExpiryTime = authResult.ExpiresOn.ToUnixTimeSeconds();

                resultStatus.SetStatus(eStatus.Success);
            }
            else if (resultStatus.GetStatus() != eStatus.AuthenticationFailed)
            {
                // Reached when neither the silent nor the interactive call produced a result,
                // unless the interactive sign-in already recorded AuthenticationFailed.
                resultStatus.SetStatus(eStatus.Failure);
            }

            return resultStatus;
        }

        /// <summary>
        /// Getter function to get the AadAuthenticationResult object after out of Aad Login
        /// </summary>
        /// <returns>AadAuthenticationResult object containing our login result</returns>
        public AadAuthenticationResult GetAuthenticationResult()
        {
            return aadAuthResult;
        }
    }
}
