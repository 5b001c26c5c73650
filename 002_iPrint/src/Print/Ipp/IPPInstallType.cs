/*
 * Kinds of IPP printer install; INSTALL_TYPE_NONE is zero, the default value.
 */
namespace iPrint.Print.Ipp
{
    public enum IPPInstallType
    {
        INSTALL_TYPE_NONE,
        INSTALL_TYPE_PRINTER_DRIVER,
        INSTALL_TYPE_DRIVER_PROFILE,
    }
}
