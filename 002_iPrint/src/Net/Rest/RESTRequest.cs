using System;
using System.Threading.Tasks;
using iPrint.Net.Http;
using iPrint.Net.Security;

namespace iPrint.Net.Rest
{
    /// <summary>
    /// A GET to the server's REST interface, whose JSON answer is parsed into the type asked for.
    /// </summary>
    internal class RESTRequest : iPrintHttpRequest
    {
        private RESTResponse response;

        internal RESTRequest(iPrintContext context, IppUri uri, ref HttpSecurity httpSecurity)
            : base(context, uri, ref httpSecurity)
        {
        }

        protected override string GetContentType()
        {
            return "application/json";
        }

        /// <param name="responseType">type of the JSON answer, or null to only check the request</param>
        internal async Task<iReturnStatus> ExecuteRequest(Type responseType)
        {
            if (await DoHttpGet() == iResult.N_SUCCESS && responseType != null)
            {
                ParseResponse(responseType);
            }
            else if (responseType == null || LastStatus.Status != iStatus.AuthenticationFailed)
            {
                // Nothing reads this answer (the caller may still parse a 401): free its connection.
                httpWebResponse?.Close();
            }

            return LastStatus;
        }

        internal iResult ParseResponse(Type responseType)
        {
            response = RESTResponse.ParseResponse(httpWebResponse, responseType);
            if (response.LastStatus.Result == iResult.N_FAILURE)
            {
                LastStatus.SetStatus(response.LastStatus.Status);
            }

            return response.LastStatus.Result;
        }

        internal RESTResponse GetResponse()
        {
            return response;
        }
    }
}
