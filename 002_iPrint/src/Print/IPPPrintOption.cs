/*
 * Holds print job settings that default to one copy, A4 paper and portrait orientation, and turns
 * the chosen paper size into an IPP media keyword string. ServerPrintingOptions is a separate set
 * of public properties with similar defaults. It is the type that the communicator's REST
 * printing-options request takes.
 */
namespace iPrint.Print
{
    /// <summary>
    /// Printer and print job options
    /// </summary>
    public class IPPPrintOption
    {
        protected internal int _copies;
        protected internal PrintPaperSize _paperSize;
        protected internal string _pageRange;
        protected internal PrintPageOrientation _pageOrientation;

        /// <summary>
        /// Each capability flag sits next to its requested setting, and nothing in this class stops
        /// duplex or color from being requested when the matching flag is false.
        /// </summary>
        protected internal bool _isDuplexSupported;
        protected internal bool _duplexPrint;

        protected internal bool _isColorSupported;
        protected internal bool _colorPrint;

        public IPPPrintOption()
        {
            _copies = 1;
            _paperSize = PrintPaperSize.A4;
            _pageOrientation = PrintPageOrientation.Portrait;
        }

        /// <summary>
        /// Returns the IPP media name for _paperSize; for the default A4 this is "iso-a4-white".
        /// Any size without a case below leaves the result as an empty string.
        /// </summary>
        public string GetIPPPaperSize()
        {
            string ipp_value = "";

            switch (_paperSize)
            {
                case PrintPaperSize.A3:
                    ipp_value = "iso-a3-white";
                    break;
                case PrintPaperSize.A4:
                    ipp_value = "iso-a4-white";
                    break;
                case PrintPaperSize.A5:
                    ipp_value = "iso-a5-white";
                    break;
                case PrintPaperSize.B4:
                    ipp_value = "iso-b4-white";
                    break;
                case PrintPaperSize.B5:
                    ipp_value = "iso-b5-white";
                    break;
                case PrintPaperSize.LEGAL:
                    ipp_value = "na-legal-white";
                    break;
                case PrintPaperSize.LETTER:
                    ipp_value = "na-letter-white";
                    break;
                // Unlike every other case, the tabloid keyword carries no "-white" suffix.
                case PrintPaperSize.TABLOID:
                    ipp_value = "tabloid";
                    break;
            }
            return ipp_value;
        }
    }

    public class ServerPrintingOptions
    {
        public bool Color { get; set; }
        public bool Convert2pdf { get; set; }
        public int Copies { get; set; }
        public bool Duplex { get; set; }
        public bool LandscapeMode { get; set; }
        public PrintPaperSize MediaType { get; set; }
        public bool PrintMailBody { get; set; }

        public string VersionStr { get; set; }

        /// <summary>
        /// Only copies, media and orientation are set here, so the other flags start false and
        /// VersionStr starts null.
        /// </summary>
        public ServerPrintingOptions()
        {
            Copies = 1;
            MediaType = PrintPaperSize.A4;
            LandscapeMode = false;
        }
    }
}
