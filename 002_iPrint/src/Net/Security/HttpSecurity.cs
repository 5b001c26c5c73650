namespace iPrint.Net.Security
{
    /// <summary>
    /// Security settled for a connection: wire protocol, the server's challenge and the header that
    /// answers it. Requests to one printer share it.
    /// </summary>
    public class HttpSecurity
    {
        internal HTTPSecurityWireProtocolEnum WireProtocolType;
        internal HTTPAuthChallengeEnum AuthChallengeType;
        internal HTTPSecurityServerCredEnum ServerCredType;
        internal string AuthorizationLine;
        internal string Realm;
    }
}
