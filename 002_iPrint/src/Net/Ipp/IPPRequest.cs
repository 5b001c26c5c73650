using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using iPrint.Logging;
using iPrint.Net.Http;
using iPrint.Net.Security;
using iPrint.Print;

namespace iPrint.Net.Ipp
{
    /// <summary>
    /// One IPP operation (RFC 8010) posted to a printer's URI.
    /// </summary>
    internal class IPPRequest : iPrintHttpRequest
    {
        private static int lastRequestId;

        private IPPVersion version;
        private IPPOperation operation;
        private List<IPPParameter> parameters;
        private IPPResponse response;

        private IPPRequest(iPrintContext context, IppUri uri, ref HttpSecurity httpSecurity)
            : base(context, uri, ref httpSecurity)
        {
        }

        protected override string GetContentType()
        {
            return "application/ipp";
        }

        /// <summary>
        /// The security that the request settles on is the caller's: a null one is created and
        /// handed back through the reference.
        /// </summary>
        internal static IPPRequest Create(iPrintContext context, IppUri uri, ref HttpSecurity httpSecurity, IPPVersion version, IPPOperation operation, List<IPPParameter> parameters)
        {
            return new IPPRequest(context, uri, ref httpSecurity)
            {
                version = version,
                operation = operation,
                parameters = parameters
            };
        }

        /// <summary>
        /// Version, operation, request id, then the groups: each delimiter parameter opens one, and
        /// NO_VALUE_TAG ends the attributes.
        /// </summary>
        internal byte[] GetBytes()
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(Utils.ConvertToBigEndian((short)version));
                writer.Write(Utils.ConvertToBigEndian((short)operation));
                writer.Write(Utils.ConvertToBigEndian((uint)Interlocked.Increment(ref lastRequestId)));

                AttributeSet group = null;
                foreach (IPPParameter param in parameters)
                {
                    if (param.valueTag == 0)
                    {
                        group?.WriteBytes(writer);
                        group = new AttributeSet(param.delimiterTag);
                    }
                    else
                    {
                        group.Add(new Attribute(param));
                    }
                }
                group?.WriteBytes(writer);

                writer.Flush();
                return stream.ToArray();
            }
        }

        internal async Task<iReturnStatus> SendRequest(iPrintFile file = null)
        {
            if (await DoHttpPost(GetBytes(), file?.FullPath) == iResult.N_SUCCESS)
            {
                response = IPPResponse.ParseResponse(httpWebResponse);
                // An answer that could not be read has no attribute groups.
                if (response.AttributeGroup == null || (response.StatusCode & 0xFF00) != (int)IppStatusCode.SUCCESSFUL_OK)
                {
                    Logger.Error("SendRequest() : IPP status 0x{0:X4}", response.StatusCode);
                    LastStatus.SetStatus(iStatus.Failure, response.StatusCode);
                }
            }
            else
            {
                // Nothing reads a failed answer: free its connection.
                httpWebResponse?.Close();
            }

            return LastStatus;
        }

        internal IPPResponse GetResponse()
        {
            return response;
        }
    }
}
