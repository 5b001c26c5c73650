/*
 * Result handed to callers: the access token, the signed-in user name, and the expiry as Unix
 * seconds.
 */
namespace WinClientLogin
{
    public class AadAuthenticationResult
    {
        public string accessToken { get; set; }
        public string userName { get; set; }
        public long tokenExpiryTime { get; set; }
    }
}
