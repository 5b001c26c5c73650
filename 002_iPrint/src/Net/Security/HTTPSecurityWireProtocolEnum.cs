/*
 * Wire security protocol choices; NONE is zero, the default for unset values.
 */
namespace iPrint.Net.Security
{
    internal enum HTTPSecurityWireProtocolEnum
    {
        SECURITY_WIRE_PROTOCOL_NONE,
        SECURITY_WIRE_PROTOCOL_SSL,
        SECURITY_WIRE_PROTOCOL_TLS
    }
}
