/*
 * Fetches the tenant, client and scope settings for a server. The server name is put into the
 * configuration URL, one RestHttpClient sends the GET, and the parsed AadConfigs or null is
 * returned. LastStatus holds the HTTP client's status from the last fetch, which
 * AuthenticationController reads after each call.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace WinClientLogin
{
    using WinClientLogin.Common;
    using WinClientLogin.Logging;
    
    /// <summary>
    /// Class used by AuthenticationController to get additional context from the Bootstrap application
    /// </summary>
    internal class AadConfigurationHelper
    {
        private static AadConfigurationHelper _instance = new AadConfigurationHelper();
        private AadConfigurationHelper()
        {
            // One client for the helper's whole lifetime, so its status and parsed response carry
            // over from one fetch to the next.
            httpClientHelper = new RestHttpClient();
        }

        public static AadConfigurationHelper Instance
        {
            get
            {
                // The field initializer already creates the instance, so this branch only runs if
                // _instance has been set back to null.
                if (AadConfigurationHelper._instance == null)
                {
                    AadConfigurationHelper._instance = new AadConfigurationHelper();
                }

                return AadConfigurationHelper._instance;
            }
        }

        private RestHttpClient httpClientHelper;

        public ResultStatus LastStatus { get; set; }

        /// <summary>
        /// Perform http get request to get Aad Configuration
        /// </summary>
        /// <param name="serverAddressOrName">Server ip/hostname as string object</param>
        /// <returns>Aad Configuration object</returns>
        public async Task<AadConfigs> GetAadConfig(string serverAddressOrName)
        {
            AadConfigs aadConfig = null;

            string url = String.Format(GlobalDefs.sAADConfigUri, serverAddressOrName);

            /* Perform get Request on the url. */
            LastStatus = await httpClientHelper.ExecuteGETRequest(url, typeof(AadConfigs));
            // The parsed object is only read on success; on failure null is returned and the
            // caller consults LastStatus for the reason.
            if (LastStatus.IsSuccess)
            {
                /* We will get the response object as our Aad Configs class */
                aadConfig = httpClientHelper.GetResponse() as AadConfigs;
            }

            return aadConfig;
        }
    }
}
