/*
 * Unit tests check two things: the exact bytes an IPP Get-Printer-Attributes request serializes
 * to, and how iReturnStatus maps an IPP not-authorized code. The first test builds the expected
 * bytes by hand with Attr and compares them with GetBytes output. It copies the request-id bytes
 * from the actual output because they change on every call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using iPrint.Net;
using iPrint.Net.Ipp;
using iPrint.Net.Security;
using Xunit;

namespace iPrint.Tests
{
    public class IppRequestTests
    {
        /// <summary>
        /// Encodes one attribute as a tag byte, a two-byte big-endian name length, the UTF-8 name,
        /// a two-byte value length and the value; for example, the name "copies" gets the length
        /// bytes 0, 6.
        /// </summary>
        static byte[] Attr(byte tag, string name, string value)
        {
            byte[] n = Encoding.UTF8.GetBytes(name), v = Encoding.UTF8.GetBytes(value);
            return new[] { tag, (byte)(n.Length >> 8), (byte)n.Length }.Concat(n)
                .Concat(new[] { (byte)(v.Length >> 8), (byte)v.Length }).Concat(v).ToArray();
        }

        [Fact]
        public void RequestIsEncodedAsRfc8010()
        {
            var parameters = new List<IPPParameter>
            {
                new IPPParameter(DelimiterTag.OPERATION_ATTRIBUTES_TAG),
                new IPPParameter(ValueTag.CHARSET, "attributes-charset", "utf-8"),
                new IPPParameter(ValueTag.KEYWORD, "requested-attributes", "printer-state"),
                new IPPParameter(ValueTag.KEYWORD, null, "user-rights"),
                new IPPParameter(DelimiterTag.JOB_ATTRIBUTES_TAG),
                new IPPParameter(ValueTag.INTEGER, "copies", new byte[] { 0, 0, 0, 2 }),
                new IPPParameter(DelimiterTag.NO_VALUE_TAG)
            };
            HttpSecurity security = null;
            IPPRequest request = IPPRequest.Create(null, new IppUri("ipp://localhost/ipp/p1"), ref security, IPPVersion.VERSION_1_1, IPPOperation.OPERATION_GET_PRT_ATTRS, parameters);
            byte[] bytes = request.GetBytes();

            // Version 1.1 and operation 0x000B come first, then request-id bytes 4–7 taken from
            // the output, then group tag 1, charset 0x47 and keyword 0x44 attributes, an
            // additional value with an empty name from the null-named parameter, group tag 2,
            // integer 0x21 copies=2 with a four-byte value, and end tag 3.
            byte[] expected = new byte[] { 1, 1, 0, 0x0B }.Concat(bytes.Skip(4).Take(4))
                .Concat(new byte[] { 1 })
                .Concat(Attr(0x47, "attributes-charset", "utf-8"))
                .Concat(Attr(0x44, "requested-attributes", "printer-state"))
                .Concat(Attr(0x44, "", "user-rights"))
                .Concat(new byte[] { 2, 0x21, 0, 6 }).Concat(Encoding.ASCII.GetBytes("copies")).Concat(new byte[] { 0, 4, 0, 0, 0, 2 })
                .Concat(new byte[] { 3 }).ToArray();
            Assert.Equal(expected, bytes);
            // Each GetBytes call must produce a fresh request id.
            Assert.NotEqual(bytes.Skip(4).Take(4), request.GetBytes().Skip(4).Take(4));
            // Create fills the ref security argument even though it was passed in as null.
            Assert.NotNull(security);
        }

        [Fact]
        public void NotAuthorizedIppStatusBecomesIPPClientNotAuthorized()
        {
            var status = new iReturnStatus();
            // 0x0403 is the IPP client-error-not-authorized code.
            status.SetStatus(iStatus.Failure, 0x0403);
            Assert.Equal(iStatus.IPPClientNotAuthorized, status.Status);
            Assert.Equal(iResult.N_FAILURE, status.Result);
            Assert.Equal(IppStatusCode.CLIENT_ERROR_NOT_AUTHORIZED, status.IPPStatusCode);

            // A SetStatus call without a code resets IPPStatusCode to STATUS_UNKNOWN.
            status.SetStatus(iStatus.Success);
            Assert.Equal(IppStatusCode.STATUS_UNKNOWN, status.IPPStatusCode);
        }
    }
}
