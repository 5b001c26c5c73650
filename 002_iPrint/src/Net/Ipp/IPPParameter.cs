/*
 * Carries one request parameter as raw bytes: either a bare delimiter tag, or a value tag with a
 * name and an encoded value.
 */
using System.Text;

namespace iPrint.Net.Ipp
{
  internal class IPPParameter
  {
    internal DelimiterTag delimiterTag;
    internal ValueTag valueTag;
    internal string name;
    internal byte[] value;

    internal IPPParameter(DelimiterTag delimiterTag)
    {
      this.delimiterTag = delimiterTag;
    }

    internal IPPParameter(ValueTag valueTag, string name, byte[] value)
    {
      this.valueTag = valueTag;
      this.name = name;
      this.value = value;
    }

    internal IPPParameter(ValueTag valueTag, string name, string value)
    {
      this.valueTag = valueTag;
      this.name = name;
      // Unspecified-format octet strings are encoded as ASCII, so any non-ASCII character becomes
      // '?'. Every other string value is encoded as UTF-8.
      if (valueTag == ValueTag.OCTETSTRING_UNSPECIFIEDFORMAT)
      {
        this.value = Encoding.ASCII.GetBytes(value);
        return;
      }
      this.value = Encoding.UTF8.GetBytes(value);
    }
  }
}
