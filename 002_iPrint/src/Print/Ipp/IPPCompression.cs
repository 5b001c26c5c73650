/*
 * Compression choices for IPP data; UNKNOWN is set to 10, after GZIP at 3.
 */
namespace iPrint.Print.Ipp
{
    public enum IPPCompression
    {
        COMPRESS_NONE,
        COMPRESS_COMPRESS,
        COMPRESS_DEFLATE,
        COMPRESS_GZIP,
        COMPRESS_UNKNOWN=10,
    }
}
