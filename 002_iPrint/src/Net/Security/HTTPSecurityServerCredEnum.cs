/*
 * Kinds of server credential; UNKNOWN is zero, so an unset value reads as unknown.
 */
namespace iPrint.Net.Security
{
    internal enum HTTPSecurityServerCredEnum
    {
        SECURITY_CREDENTIAL_TYPE_UNKNOWN,
        SECURITY_CREDENTIAL_TYPE_HTTPSTK,
        SECURITY_CREDENTIAL_TYPE_LDAP,
        SECURITY_CREDENTIAL_TYPE_LDAP_DN
    }
}
