/*
 * Lists the possible origins of a credential; Unknown is zero, the default.
 */
namespace iPrint.Net.Security
{
    internal enum CredentialSource
    {
        Unknown,
        LDAPAD,
        LDAPeDirectory,
        SessionManager,
        UIPrompt,
        LoginRequest
    }
}
