namespace iPrint.Net.Ipp
{
    /// <summary>
    /// IPP status codes (RFC 8011); the high byte gives the class, 0x00 being success.
    /// </summary>
    internal enum IppStatusCode
    {
        STATUS_UNKNOWN = -1,
        SUCCESSFUL_OK = 0x0000,
        CLIENT_ERROR_NOT_AUTHORIZED = 0x0403
    }
}
