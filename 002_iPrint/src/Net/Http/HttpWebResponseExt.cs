/*
 * Awaits the request and returns an HTTP error response as a normal result instead of throwing, so
 * callers can read its status.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using iPrint.Logging;

namespace iPrint.Net.Http
{
  public static class HttpWebResponseExt
  {
    public async static Task<HttpWebResponse> GetResponseNoExceptionAsync(this HttpWebRequest req)
    {
      HttpWebResponse response;
      try
      {
        return await req.GetResponseAsync() as HttpWebResponse;
      }
      catch (WebException ex)
      {
        response = ex.Response as HttpWebResponse;
        if (response == null)
        {
          Logger.Error(ex, "GetResponseNoExceptionAsync() : WebException occurred");
          // Without a response there is nothing to return, so the failure is logged and rethrown.
          throw;
        }
      }
      return response;
    }
  }
}
