/*
 * Represents one IPP attribute group: a delimiter tag, then its attributes in the order they were
 * added, written as the tag byte followed by each attribute's own encoding.
 */
using System.IO;

namespace iPrint.Net.Ipp
{
  internal class AttributeSet
  {
    internal DelimiterTag delimiterTag;
    internal System.Collections.Generic.List<Attribute> attributes = new System.Collections.Generic.List<Attribute>();

    internal AttributeSet(DelimiterTag delimiterTag)
    {
      this.delimiterTag = delimiterTag;
    }

    internal void Add(Attribute attribute)
    {
      attributes.Add(attribute);
    }

    internal void WriteBytes(BinaryWriter writer)
    {
      writer.Write((byte)delimiterTag);
      foreach (Attribute attribute in attributes)
      {
        attribute.WriteBytes(writer);
      }
    }
  }
}
