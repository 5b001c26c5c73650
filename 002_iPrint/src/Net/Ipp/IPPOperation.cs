namespace iPrint.Net.Ipp
{
    /// <summary>
    /// Operation ids; listing printers and getting client print support files are vendor
    /// operations (0x4000 to 0x7FFF).
    /// </summary>
    internal enum IPPOperation : short
    {
        OPERATION_PRINTJOB = 0x0002,
        OPERATION_GET_PRT_ATTRS = 0x000B,
        OPERATION_NOVELL_LIST_PRINTERS = 0x4001,
        OPERATION_GET_CLIENT_PRT_SUPPORT_FILES = 0x4002
    }
}
