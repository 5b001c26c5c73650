/*
 * Public entry point that hands each request to the shared AuthenticationController and then
 * copies the controller's status into LastStatus, so callers read the outcome of their most recent
 * call from this object. Both methods take the same server name or address and await the
 * controller before touching LastStatus.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WinClientLogin.Common;
using WinClientLogin.Logging;


namespace WinClientLogin
{
    /// <summary>
    /// Class to acquire an azure access token, by logging in and getting token details from the MS Authentication library.
    /// </summary>
    public class AadAuthentication
    {
        /// <summary>
        /// Every AadAuthentication instance uses this one controller, so the stored token and
        /// status are common to all of them.
        /// </summary>
        private AuthenticationController _authController = AuthenticationController.Instance;

        /// <summary>
        /// The status of the last operation performed
        /// </summary>
        public ResultStatus LastStatus;

        /// <summary>
        /// Acquire an azure access token from successful user login
        /// </summary>
        /// <param name="serverAddressOrName">server ip/host name as string</param>
        /// <returns>Azure token and other details as response</returns>
        public async Task<AadAuthenticationResult> AadAcquireAccessToken(string serverAddressOrName)
        {
            // The controller returns null when this call's login fails; LastStatus tells why.
            AadAuthenticationResult aadToken = await _authController.AcquireAccessToken(serverAddressOrName);

            /* Copy the status to the LastStatus */
            LastStatus = _authController.LastStatus;
            
            // LastStatus now refers to the controller's own ResultStatus object, so a later
            // SetStatus on that object through any instance also changes what this field shows.
            return aadToken;
        }

        /// <summary>
        /// Get Azure Active Directory Configuration
        /// </summary>
        /// <param name="serverAddressOrName">server ip/host name as string</param>
        /// <returns>AadConfigs object containing aad details</returns>
        public async Task<AadConfigs> GetAadConfiguration(string serverAddressOrName)
        {
            AadConfigs config = await _authController.GetAadConfiguration(serverAddressOrName);

            /* Copy the status to the LastStatus */
            LastStatus = _authController.LastStatus;

            return config;
        }
    }
}
