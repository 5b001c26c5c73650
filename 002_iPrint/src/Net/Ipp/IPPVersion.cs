namespace iPrint.Net.Ipp
{
    /// <summary>
    /// Major version in the high byte, minor in the low byte, as written on the wire.
    /// </summary>
    internal enum IPPVersion : short
    {
        VERSION_1_0 = 0x0100,
        VERSION_1_1 = 0x0101
    }
}
