/*
 * Decides whether a request needs an Authorization line and builds it from the current credential.
 * A credential is needed once a Basic or Digest challenge is known or the connection uses SSL. The
 * login credential is used if one exists; otherwise a UIPrompt credential is created, with a
 * yes/no retry prompt after an earlier authentication failure. Status carries AuthenticationFailed
 * in from the HTTP request and UserCancelled back out.
 */
using System;
using System.Windows;
using iPrint.Logging;

namespace iPrint.Net.Security
{
    public class Authenticator
    {
        /// <summary>
        /// Replaced when a UI credential is obtained; the HTTP request sets it through
        /// AddLoginCredential.
        /// </summary>
        internal iPrint.Net.Security.Credential currentCredential;

        internal bool IsCredentialExists(iPrint.Net.Security.CredentialSource source)
        {
            if (currentCredential != null && currentCredential.Source == source)
            {
                Logger.Debug("IsCredentialExists() : Credentials present.");
                return true;
            }

            Logger.Debug("IsCredentialExists() : Credentials not present.");
            return false;
        }

        /// <summary>
        /// If the login credential lacks a user name or password, returns success without setting
        /// AuthorizationLine, so the request goes out with whatever line security already held.
        /// </summary>
        internal iResult GetAuthCredential(ref HttpSecurity security)
        {
            iResult retval = iResult.N_FAILURE;
            Boolean gotCred = false;

            if ((security.AuthChallengeType == HTTPAuthChallengeEnum.AUTH_CHALLENGE_BASIC ||
                 security.AuthChallengeType == HTTPAuthChallengeEnum.AUTH_CHALLENGE_DIGEST) ||
                 security.WireProtocolType == HTTPSecurityWireProtocolEnum.SECURITY_WIRE_PROTOCOL_SSL)

            {
                if (IsCredentialExists(CredentialSource.LoginRequest))
                {
                    if(currentCredential.IsValid == false)
                    {
                        return iResult.N_SUCCESS;
                    }

                    // An SSL upgrade alone leaves no scheme, so Basic is assumed in order to have
                    // a token to send.
                    if (security.AuthChallengeType == HTTPAuthChallengeEnum.AUTH_CHALLENGE_NONE)
                    {
                        security.AuthChallengeType = HTTPAuthChallengeEnum.AUTH_CHALLENGE_BASIC;
                    }
                    gotCred = true;
                    Logger.Debug("GetAuthCredential() : Got credentials.");
                }
                else
                {
                    Credential tmpCred = new Credential();
                    tmpCred.CredTypeRequested = security.ServerCredType;
                    // Failure here means the user declined to retry; retval stays failure and
                    // Status is UserCancelled.
                    if (GetCredentialFromUI(ref tmpCred) == iResult.N_SUCCESS)
                    {
                        Logger.Debug("GetAuthCredential() : Got credentials from UI");
                        currentCredential = tmpCred;
                        gotCred = true;
                    }
                }

                if (gotCred == true)
                {
                    security.AuthorizationLine = GetAuthToken(ref currentCredential, security.AuthChallengeType);
                    retval = iResult.N_SUCCESS;
                }

            }
            else
            {
                Logger.Debug("GetAuthCredential() : End (did not need a credential)");
                retval = iResult.N_SUCCESS;
            }

            return retval;
        }

        private string GetAuthToken(ref Credential credential, HTTPAuthChallengeEnum authChallengeType)
        {
            // The Basic token is the UTF-8 bytes of user:password in Base64; for user a and
            // password b it is Basic YTpi.
            if (authChallengeType == HTTPAuthChallengeEnum.AUTH_CHALLENGE_BASIC)
            {
                return (
                    "Basic " +
                    Convert.ToBase64String(
                    System.Text.Encoding.UTF8.GetBytes(credential.UserName + ":" + credential.PassWord)));
            }
            else
            {
                return (
                    "");
            }
        }

        private iResult GetCredentialFromUI(ref Credential tmpCredential)
        {
            // The prompt appears only after a failed attempt that used a UIPrompt credential; on a
            // first attempt, or after a failed login credential, the credential is accepted
            // without asking.
            if (Status == iStatus.AuthenticationFailed && IsCredentialExists(CredentialSource.UIPrompt))
            {
                MessageBoxResult res = Helper.iPrintMessageBox.Show("Authentication Failed. Do you want to try again?", "Login Error", MessageBoxButton.YesNo);
                if (res != MessageBoxResult.Yes)
                {
                    Status = iStatus.UserCancelled;
                    return iResult.N_FAILURE;
                }
            }

            tmpCredential.Source = CredentialSource.UIPrompt;
            return iResult.N_SUCCESS;
        }

        internal iStatus Status = iStatus.Default;
    }
}
