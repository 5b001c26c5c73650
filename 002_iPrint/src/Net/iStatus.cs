/*
 * Outcome of a request: iResult tells success from failure, iStatus names the outcome. The values
 * shared with 003's eResult/eStatus are the same.
 */
namespace iPrint.Net
{
    public enum iResult
    {
        N_SUCCESS = 0x0,
        N_FAILURE = -1
    }

    public enum iStatus
    {
        Default = -1,
        Success = 0x0,
        ConnectionTimedOut = 0x1,
        AuthenticationFailed = 0x3,
        Failure = 0x4,
        ServerNotFound = 0x8,
        IncompatibleServer = 0x9,
        UserCancelled = 0xB,
        ServiceUnavailable = 0xC,
        JsonParseError = 0xE,
        RESTError = 0x10,
        IPPAttributeError = 0x11,
        IPPClientNotAuthorized = 0x12
    }
}
