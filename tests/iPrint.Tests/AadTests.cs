using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using WinClientLogin;
using WinClientLogin.Common;
using Xunit;

namespace iPrint.Tests
{
    // Against the stand-in print server's sample Azure AD settings.
    public class AadTests
    {
        const string Tenant = "11111111-2222-3333-4444-555555555555";
        const string ClientId = "66666666-7777-8888-9999-000000000000";
        const string Scope = "api://66666666-7777-8888-9999-000000000000/print";

        static string Base64Url(string json)
        {
            // Turns standard Base64 into the URL form used in JWTs by dropping the padding and
            // replacing + and /. For example, "ab" encodes to YWI= and becomes YWI.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        // A cached sign-in in MSAL's v3 cache format, protected for this user as TokenCacheHelper reads it.
        static void WriteCachedSignIn(string oid, string user, string token)
        {
            // The token expires one hour after the test writes it, so it is still valid when read,
            // which the assertion on tokenExpiryTime relies on.
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), exp = now + 3600;
            string ids = $"\"home_account_id\":\"{oid}.{Tenant}\",\"environment\":\"login.microsoftonline.com\"";
            // The ID token has a header and payload but an empty signature, since the header
            // declares alg none. Its audience and tenant are the constants above.
            string idToken = Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(
                $"{{\"aud\":\"{ClientId}\",\"iss\":\"https://login.microsoftonline.com/{Tenant}/v2.0\",\"oid\":\"{oid}\",\"tid\":\"{Tenant}\"," +
                $"\"preferred_username\":\"{user}\",\"name\":\"{user}\",\"iat\":{now},\"nbf\":{now},\"exp\":{exp},\"ver\":\"2.0\"}}") + ".";
            // The account, access token, ID token and refresh token entries all share the same
            // home account id and environment, which tie them to one account. The access token's
            // target is Scope.
            string cache = "{" +
                $"\"Account\":{{\"a\":{{{ids},\"realm\":\"{Tenant}\",\"local_account_id\":\"{oid}\",\"username\":\"{user}\",\"authority_type\":\"MSSTS\"}}}}," +
                $"\"AccessToken\":{{\"t\":{{{ids},\"realm\":\"{Tenant}\",\"client_id\":\"{ClientId}\",\"credential_type\":\"AccessToken\",\"target\":\"{Scope}\"," +
                $"\"secret\":\"{token}\",\"cached_at\":\"{now}\",\"expires_on\":\"{exp}\",\"extended_expires_on\":\"{exp}\",\"token_type\":\"Bearer\"}}}}," +
                $"\"IdToken\":{{\"i\":{{{ids},\"realm\":\"{Tenant}\",\"client_id\":\"{ClientId}\",\"credential_type\":\"IdToken\",\"secret\":\"{idToken}\"}}}}," +
                $"\"RefreshToken\":{{\"r\":{{{ids},\"client_id\":\"{ClientId}\",\"credential_type\":\"RefreshToken\",\"secret\":\"refresh\"}}}}," +
                "\"AppMetadata\":{}}";
            Directory.CreateDirectory(TokenCacheHelper.cacheFileDirectory);
            // WriteAllBytes replaces any cache file already there, so the test starts from this
            // one sign-in. The data is protected for the current user.
            File.WriteAllBytes(TokenCacheHelper.cacheFilePath, ProtectedData.Protect(Encoding.UTF8.GetBytes(cache), null, DataProtectionScope.CurrentUser));
        }

        [Fact]
        public async Task J14_AzureAdSettingsOfAServer()
        {
            var aad = new AadAuthentication();
            AadConfigs config = await aad.GetAadConfiguration("localhost");
            Assert.True(aad.LastStatus.IsSuccess);
            Assert.Equal(Tenant, config.TenantId);
            Assert.Equal(ClientId, config.ClientId);
            Assert.Equal(Scope, config.ApiScope);

            // A null host gives no settings and records EmptyHostAddress in LastStatus.
            Assert.Null(await aad.GetAadConfiguration(null));
            Assert.Equal(eStatus.EmptyHostAddress, aad.LastStatus.Status);
        }

        [Fact]
        public async Task J15_AccessTokenFromACachedSignIn()
        {
            WriteCachedSignIn("0a0b0c0d-0000-0000-0000-000000000001", "alice@example.com", "cached-access-token");
            var aad = new AadAuthentication();
            AadAuthenticationResult result = await aad.AadAcquireAccessToken("localhost");
            Assert.True(aad.LastStatus.IsSuccess);
            // The token equals the secret written into the cache, which shows it was read from
            // there.
            Assert.Equal("cached-access-token", result.accessToken);
            Assert.Equal("alice@example.com", result.userName);
            Assert.True(result.tokenExpiryTime > DateTimeOffset.UtcNow.ToUnixTimeSeconds());

            // A later call that fails hands back no token, not the earlier one. The HTTP port
            // answers no HTTPS, so this server gives no Azure AD settings.
            Assert.Null(await aad.AadAcquireAccessToken("localhost:80"));
            Assert.Equal(eStatus.ServerNotConfigured, aad.LastStatus.Status);
        }
    }
}
