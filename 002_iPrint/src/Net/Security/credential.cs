/*
 * Holds one user name and password pair, together with the realm and credential type requested,
 * plus where the pair came from; Source lets the authenticator tell a login credential from a
 * UI-prompted one.
 */
using System;

namespace iPrint.Net.Security
{
    class Credential
    {
        private HTTPSecurityServerCredEnum _credTypeRequested;
        private String _realm;
        private String _username;
        private String _password;

        internal CredentialSource Source;

        internal HTTPSecurityServerCredEnum CredTypeRequested
        {
            get { return _credTypeRequested; }
            set { _credTypeRequested = value; }
        }

        internal String Realm
        {
            get { return _realm; }
            set { _realm = value; }
        }

        internal String UserName
        {
            get { return _username; }
            set { _username = value; }
        }

        internal String PassWord
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// False when either the user name or the password is null or empty; the authenticator then
        /// builds no new token.
        /// </summary>
        internal Boolean IsValid
        {
            get
            {
                if (String.IsNullOrEmpty(_username) || String.IsNullOrEmpty(_password))
                {
                    return false;
                }
                return true;
            }
        }
    }
}
