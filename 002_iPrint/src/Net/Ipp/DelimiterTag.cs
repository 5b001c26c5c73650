namespace iPrint.Net.Ipp
{
    /// <summary>
    /// Delimiter tags that open an attribute group; NO_VALUE_TAG ends the attributes.
    /// </summary>
    internal enum DelimiterTag : byte
    {
        OPERATION_ATTRIBUTES_TAG = 1,
        JOB_ATTRIBUTES_TAG = 2,
        NO_VALUE_TAG = 3,
        PRINTER_ATTRIBUTES_TAG = 4
    }
}
