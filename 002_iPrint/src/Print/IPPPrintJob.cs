/*
 * Holds a job's document and options, plus the job URI, id, state and reason that the IPP reply
 * fills in.
 */
using iPrint.Net.Ipp;

namespace iPrint.Print
{
  public class IPPPrintJob
  {
    public iPrintFile printDoc;
    public IPPPrintOption printOption;
    public string JobUri;
    public int JobId;
    public int JobState;
    public string JobStateReason;
  }
}
