/*
 * Fixed URIs: the native-client redirect URI passed to MSAL, and the configuration URL template
 * whose {0} takes the server name or address.
 */
namespace WinClientLogin.Common
{
    internal class GlobalDefs
    {
        internal const string sAADPublicClientRedirectUri = "https://login.microsoftonline.com/common/oauth2/nativeclient";
        internal const string sAADConfigUri = "https://{0}/iprintauth/aad/configuration";
    }
}
