/*
 * Runs the sign-in sequence. Given a server name, it fetches the configuration through
 * AadConfigurationHelper, builds an AadClientLogin from it, keeps the resulting token in a field
 * and records the outcome in LastStatus. One process-wide instance holds this state, so the
 * token and the status of the last call are shared by every caller. GetAadConfiguration runs only
 * the fetch step and passes the helper's status through.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace WinClientLogin
{
    using WinClientLogin.Common;
    using WinClientLogin.Logging;

    /// <summary>
    /// Class used by Public Interfaces.
    /// </summary>
    internal class AuthenticationController
    {
        /// <summary>
        /// Taken from the helper's single instance, so the controller and the helper share one HTTP
        /// client.
        /// </summary>
        private AadConfigurationHelper aadConfigHelper = AadConfigurationHelper.Instance;

        /// <summary>
        /// The status of the login
        /// </summary>
        public ResultStatus LastStatus = ResultStatus.ErrorStatus();

        /// <summary>
        /// Cleared at the start of each call and set only when its login succeeds, so a failed
        /// call returns null.
        /// </summary>
        private AadAuthenticationResult authResult;

        private static AuthenticationController _instance = new AuthenticationController();
        private AuthenticationController() { }

        public static AuthenticationController Instance
        {
            get
            {
                if (AuthenticationController._instance == null)
                {
                    AuthenticationController._instance = new AuthenticationController();
                }

                return AuthenticationController._instance;
            }
        }

        /// <summary>
        /// Make a user login using aad config and get token details on successful login.
        /// </summary>
        /// <param name="aadConfig">AadConfigs object containing ClientID, TenantID and API URL required for azure login</param>
        /// <returns>Azure Token and other details object</returns>
        public async Task<AadAuthenticationResult> AcquireAccessToken(AadConfigs aadConfig)
        {
            // A null config leaves LastStatus unchanged and returns null.
            authResult = null;
            if (aadConfig != null)
            {
                // A new login object is made for each call; cached sign-ins survive anyway because
                // the token cache is kept in a file.
                AadClientLogin aadLogin = new AadClientLogin(aadConfig);

                /* Acquire token will start the login process, acquire token and save it in cache */
                LastStatus = await aadLogin.AcquireToken();

                if (LastStatus.IsSuccess)
                {
                    /* Get the authentication token object on successful login */
                    authResult = aadLogin.GetAuthenticationResult();
                }
            }

            return authResult;
        }

        /// <summary>
        /// Get Azure Active Directory Token
        /// </summary>
        /// <param name="serverAddressOrName">Server Address or Server Name as string object</param>
        /// <returns>AadAuthenticationResult object on sucessful login, else null</returns>
        public async Task<AadAuthenticationResult> AcquireAccessToken(string serverAddressOrName)
        {
            authResult = null;
            // Only null is rejected here; an empty string goes on to build the URL and make the
            // request.
            if (serverAddressOrName != null)
            {
                /* Get AAD Configuration from the server */
                AadConfigs aadConfig = await this.aadConfigHelper.GetAadConfig(serverAddressOrName);

                if (aadConfig != null)
                {
                    /* Acquire the azure token on successful login */
                    await this.AcquireAccessToken(aadConfig);
                }
                else
                {
                    Logger.Error("Unable to get azure configuration details from server.");
                    // In this path the helper's own failure status, such as a parse error, is
                    // replaced by ServerNotConfigured.
                    LastStatus.SetStatus(eStatus.ServerNotConfigured);
                }
            }
            else
            {
                Logger.Error("Server address is empty.");
                LastStatus.SetStatus(eStatus.EmptyHostAddress);
            }

            return authResult;
        }

        public async Task<AadConfigs> GetAadConfiguration(string serverAddressOrName)
        {
            AadConfigs aadConfig = null;

            if (serverAddressOrName != null)
            {
                /* Get AAD Configuration from the server */
                aadConfig = await aadConfigHelper.GetAadConfig(serverAddressOrName);


                if (aadConfig == null)
                {
                    Logger.Error("Unable to get azure configuration details from server.");
                    // Both branches copy the helper's status, so an HTTP or parse failure code
                    // reaches the caller unchanged.
                    LastStatus.SetStatus(aadConfigHelper.LastStatus.GetStatus());
                }
                else
                {
                    LastStatus.SetStatus(aadConfigHelper.LastStatus.GetStatus());
                }
            }
            else
            {
                Logger.Error("Server address is empty.");
                LastStatus.SetStatus(eStatus.EmptyHostAddress);
            }

            return aadConfig;
        }
    }
}
