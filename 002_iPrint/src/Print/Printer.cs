/*
 * Enums for print paper size and page orientation.
 */
using iPrint.Net;

namespace iPrint.Print
{
    public enum PrintPaperSize
    {
        A3,
        A4,
        A5,
        B4,
        B5,
        LEGAL,
        LETTER,
        TABLOID
    }

    public enum PrintPageOrientation
    {
        /// <summary>
        /// Starts at 3, so the zero default matches neither member.
        /// </summary>
        Portrait=3,
        Landscape=4
    }

}
