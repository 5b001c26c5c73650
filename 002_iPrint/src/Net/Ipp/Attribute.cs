/*
 * Holds one IPP attribute (a value tag, a name with its UTF-8 byte length, and a list of values)
 * and writes it in IPP binary form. Parsing may add several values to the list, but WriteBytes
 * emits only the first one.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace iPrint.Net.Ipp
{
  internal class Attribute
  {
    internal ValueTag valueTag;
    internal short nameLength;
    internal string name;
    internal List<IPPValue> Values;
    
    internal IPPValue First
    {
      get
      {
        return Values[0];
      }
    }

    internal Attribute(ValueTag valueTag, string name)
    {
      Values = new List<IPPValue>();
      this.valueTag = valueTag;
      this.name = name;
      // The stored length counts UTF-8 bytes, not characters, because the byte count is what
      // precedes the name on the wire.
      nameLength = (short)Encoding.UTF8.GetBytes(name).Length;
    }

    internal Attribute(IPPParameter param)
    {
      Values = new List<IPPValue>();
      
      this.valueTag = param.valueTag;
      if (param.name == null)
      {
        // A zero name length leaves name null, and WriteBytes then writes no name bytes.
        nameLength = 0;
      }
      else
      {
        nameLength = (short)Encoding.UTF8.GetBytes(param.name).Length;
        name = param.name;
      }
      Values.Add(new IPPValue(param.value));
    }

    internal void AddValue(IPPValue value)
    {
      Values.Add(value);
    }

    internal void WriteBytes(BinaryWriter writer)
    {
      writer.Write((byte)valueTag);
      writer.Write(Utils.ConvertToBigEndian(nameLength));
      if (nameLength != 0)
      {
        writer.Write(Encoding.UTF8.GetBytes(name));
      }
      writer.Write(Utils.ConvertToBigEndian(First.Length));
      writer.Write(First.GetBytes());
    }

  }
}
